/*
 * Fades a group of flame renderers together; changing alpha (0 to 1) recolors each once, e.g. 0.5
 * gives byte 127.
 */
using UnityEngine;

public class FlamesGroup : MonoBehaviour
{
	public MeshRenderer[] children;
	
	public float alpha = 0;
	float appliedAlpha = 0;

	void Start()
	{
		// -1 never equals a valid alpha, so the first Update applies the colour even when alpha is
		// 0.
		appliedAlpha = -1;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (appliedAlpha != alpha)
		{
			appliedAlpha = alpha;

			for (int i = 0; i < children.Length; i++)
			{
				children[i].material.color = new Color32(255, 255, 255, (byte)(255 * alpha));
			}
		}
	}
}
