/*
 * Keeps the first instance's object alive across scene loads and turns on its listed children
 * once, while every instance's Awake also switches the gyroscope off.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    static public bool isCreated = false;
    [SerializeField]
    private GameObject[] childs;

	void Awake()
    {
        // The flag is static, so all instances share it and only the first Awake of the whole run
        // enters this block.
        if (isCreated == false)
        {
            foreach (GameObject go in childs)
            {
                go.SetActive(true);
            }
            DontDestroyOnLoad(gameObject);
            isCreated = true;
        }
        // Force gyro disable
        if(Input.gyro != null && Input.gyro.enabled)
            Input.gyro.enabled = false;

	}
}
