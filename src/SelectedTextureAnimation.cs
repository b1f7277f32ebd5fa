/*
 * Highlights a renderer while selected by swapping in selectedMaterial, copying over the original
 * texture, offset and scale, and setting the shader float isAnimated to 1. Deselecting restores a
 * saved copy of the original material with isAnimated 0.
 */
using UnityEngine;

public class SelectedTextureAnimation : MonoBehaviour {
	
	[SerializeField]
	private Material selectedMaterial;	
	private Material defaultMaterial;
	
	public Renderer myRenderer {
		get;
		private set;
	}
	
	public bool stopAnimationInPanels = true;
	
	private void Awake() {
		myRenderer = GetComponent<Renderer>();
	}
	
	public void SetSelectedState(bool state) {
		if(myRenderer == null) {
			myRenderer = GetComponent<Renderer>();
		}		
		if(state) {
			// The copy keeps the original's texture settings after the renderer's material is
			// replaced.
			defaultMaterial = new Material(myRenderer.material);			
			myRenderer.material = selectedMaterial;
			myRenderer.material.mainTexture = defaultMaterial.mainTexture;
			myRenderer.material.mainTextureOffset = defaultMaterial.mainTextureOffset;
			myRenderer.material.mainTextureScale = defaultMaterial.mainTextureScale;
			myRenderer.material.SetFloat("isAnimated", 1f);			
		} else {
			// With no earlier selection nothing was saved, so deselecting changes nothing.
			if(defaultMaterial != null) {
				myRenderer.sharedMaterial = new Material(defaultMaterial);
				myRenderer.material.SetFloat("isAnimated", 0f);
				Destroy(defaultMaterial);
			}
		}
	}
}
