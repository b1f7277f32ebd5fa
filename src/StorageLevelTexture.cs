/*
 * Shows a gold fill state on a storage building by loading the texture named for that state from
 * Resources and placing the gold object at the matching position.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorageLevelTexture : BuildingLevelTexture, StorageLevelTextureInterface {

	[SerializeField]
	List<string> _goldTextureNames;
	[SerializeField]
	List<Vector3> _goldPositions;
	[SerializeField]
	Transform _goldTransform;
	[SerializeField]
	Renderer _goldRenderer;
	[SerializeField]
	string _path;

	Texture _goldTexture;


	public void SetState(int index)
	{
		// Creates a material from the default settings when none is set.
		if ( _goldRenderer.material == null)
			_goldRenderer.material = new Material(ScriptableSingleton<BuildingsSettings>.Instance.DefaultMaterial);

		if( index == -1)
		{
			_goldRenderer.gameObject.SetActive(false);
			_goldTexture = null;
			_goldRenderer.material.mainTexture = null;
		}

		// A valid state with a non-empty name loads _path plus that name. If the load fails, the
		// previous texture and visibility stay.
		if(index >= 0 && index < _goldTextureNames.Count && _goldTextureNames[index] != string.Empty)
		{
			_goldTexture = Resources.Load(_path + _goldTextureNames[index] , typeof(Texture)) as Texture;
			if(_goldTexture != null && _goldRenderer != null)
			{
				_goldRenderer.material.mainTexture = _goldTexture;
                // Positions are optional, and a state without one keeps the current position.
                if(index >= 0 && index < _goldPositions.Count)
				{
					_goldTransform.localPosition = _goldPositions[index];
				}
				_goldRenderer.gameObject.SetActive(true);
			}
		}
	}

	public void HideGold()
	{
		_goldTexture = null;
		_goldRenderer.gameObject.SetActive(false);
	}

	public int GetStatesCount()
	{
		return _goldTextureNames.Count;
	}
}
