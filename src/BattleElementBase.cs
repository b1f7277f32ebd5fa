/*
 * Battle buttons expose write-only selection, which is passed to the Animator's IsSelected bool.
 */
using UnityEngine;

public class BattleElementBase : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public virtual bool IsSelected
    {
        set
        {
            animator.SetBool("IsSelected", value);
        }
    }
}
