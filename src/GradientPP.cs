/*
 * Runs the camera's rendered image through postProcessMaterial each frame by blitting source to
 * destination in OnRenderImage.
 */
using UnityEngine;



public class GradientPP : MonoBehaviour {
	[SerializeField]
	private Material postProcessMaterial;
	
	
	private Camera mainCamera;
	
	
	void Awake() {
		mainCamera = GetComponent<Camera>();
	}
	
	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		Graphics.Blit (source, destination, postProcessMaterial);
	}
}
