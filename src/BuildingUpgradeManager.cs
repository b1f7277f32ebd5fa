/*
 * Builds a list of upgrade rows. Init must run first to create the extensible pool under content.
 * After that, each Add method pops a BuildingUpgradeElement, fills it as a building, trap, unit or
 * spell row, and resets its scale. HideAll returns every row to the pool, and ChangePosition moves
 * content back to its local origin.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingUpgradeManager : MonoBehaviour
{
    protected IPool _pool;

    public GameObject content;
    [SerializeField] MPoolObject upgradeObject;
    int elementPosition = 0;

    #region Public Methods
    public void Init()
    {
        _pool = new MPool();
        _pool.IsExtensible = true;

        // Starts with no rows; rows are created only as the Add methods pop them.
        _pool.InitializePull(upgradeObject, content, 0);
    }

    public void ChangePosition()
    {
        content.transform.localPosition = Vector3.zero;
    }

    public void HideAll()
    {
        _pool.FreePull();
    }

    public void AddBuilding(int id, int count)
    {
        var upgrade = (_pool.Pop() as MPoolObject).GetComponent<BuildingUpgradeElement>();
        upgrade.SetBuilding(id, count);
        upgrade.cachedTransform.localScale = Vector3.one;
    }

    public void AddTrap(int id, int count)
    {
        var upgrade = (_pool.Pop() as MPoolObject).GetComponent<BuildingUpgradeElement>();
        upgrade.SetTrap(id, count);
        upgrade.cachedTransform.localScale = Vector3.one;
    }

    public void AddUnit(int title)
    {
        var upgrade = (_pool.Pop() as MPoolObject).GetComponent<BuildingUpgradeElement>();
        upgrade.Set(title);
        upgrade.cachedTransform.localScale = Vector3.one;
    }

    public void AddSpell(int title)
    {
        var upgrade = (_pool.Pop() as MPoolObject).GetComponent<BuildingUpgradeElement>();
        upgrade.SetSpell(title);
        upgrade.cachedTransform.localScale = Vector3.one;
    }
    #endregion
}
