/*
 * Unloads unreferenced assets, then loads EditorScene by name.
 */
using UnityEngine;

public class EditorButton : MonoBehaviour 
{
	public void PressButton()
	{
		Resources.UnloadUnusedAssets();
		Application.LoadLevel("EditorScene");
	}
}
