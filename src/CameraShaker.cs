/*
 * Publishes the last awakened instance statically so other code can fire this object's Animator
 * trigger to shake the camera.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour {

    public static CameraShaker Instance;
    private Animator animator;

    void Awake()
    {
        Instance = this; //instance to camera
    }

	// Use this for initialization
	void Start () {
        animator = this.GetComponent<Animator>();
	}

    public void StartShake()
    {
      // The Animator controller's transitions on the Play trigger decide what shake actually runs.
      animator.SetTrigger("Play");
    }
	
}
