/*
 * Switches its BoostEffect on in Awake and destroys its own GameObject a given number of seconds
 * after StartDestroy, using Invoke by method name.
 */
using UnityEngine;


    public class PointerDestroyer : MonoBehaviour
    {
        public BoostEffect effect;

        public void Awake()
        {
            effect.SetStateOfBoost(true);
        }

        public void StartDestroy(float timer)
        {
            Invoke("DestroyObject", timer);
        }

        void DestroyObject()
        {
            Destroy(gameObject);
        }
    }
