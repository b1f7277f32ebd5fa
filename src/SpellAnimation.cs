/*
 * Fades a spell's child renderers in once the flask animation ends; Awake hides them and
 * onFlaskAnimationComplete starts the animator and the fade.
 */
using UnityEngine;

public class SpellAnimation : MonoBehaviour
{
	public Animator animator;
	public MeshRenderer[] children;

	bool updateAlpha;
	byte alpha;
	public byte alphaIncSpeed;

	void Awake()
	{
		updateAlpha = false;
		alpha = 0;
		
		for (int i = 0; i < children.Length; i++)
		{
			children[i].material.color = new Color32(255, 255, 255, 0);
		}
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (updateAlpha)
		{
			// Clamps before adding so the byte can't wrap: alpha 250 with speed 10 goes to 255,
			// not 4.
			if (255 - alpha < alphaIncSpeed)
			{
				alpha = 255;
			}
			else
			{
				alpha += alphaIncSpeed;
			}

			for (int i = 0; i < children.Length; i++)
			{
				children[i].material.color = new Color32(255, 255, 255, alpha);
			}

			// The fade stops once fully opaque; a speed of 0 never gets there.
			if (alpha >= 255)
			{
				updateAlpha = false;
			}
		}
	}

	public void onFlaskAnimationComplete()
	{
		if (animator != null)
		{
            animator.SetTrigger("start");
		}
		
		updateAlpha = true;
	}
} // class
