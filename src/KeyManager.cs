/*
 * Keeps the last awakened instance as a static singleton and raises OnBackPressed on each frame
 * the Escape key goes down.
 */
using System;
using UnityEngine;

public class KeyManager : MonoBehaviour
{
    private static KeyManager instance;
    public static KeyManager Instance { get { return instance; } }

    public event Action OnBackPressed;

    void Awake()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (OnBackPressed != null)
                OnBackPressed();
        }
    }
}
