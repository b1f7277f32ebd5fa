#region Using Directives

using System.Collections.Generic;
using Bundles;
using UnityEngine;


#endregion

/// <summary>
/// Component contains references to all textures for specific building level.
/// Also it provides methods to load specific texture.
/// </summary>
public class BuildingLevelTexture : MonoBehaviour
{
	#region Serialized Fields

	[SerializeField]
	protected Renderer _renderer;

	[SerializeField]
	private string _textureName;

	[SerializeField]
	public List<BuildingLevelTexture> _extraTextures;

	[SerializeField]
	private List<BuildingAnimationInfo> _animationsInfos;

	[SerializeField]
	private bool _isHiddenByDefault; // can be overwritten at building config (e.g template gates)

	#endregion

	// fields
	private string _currentTextureName = null;

	protected Texture _texture;

	protected string _texturePath;

	private Material _savedMaterial;

	private bool _doNotDestroyTexture;

	// texture loading
	private float _alpha;

	private bool _waitForTextureLoad;

	private int _currentRequestId = 1;

	private CachedResourceRequest<Texture2D> _currentResourceRequest;

	#region Public API.
	public bool isHiddenByDefault 
	{
		get {return _isHiddenByDefault;}
	}

	public List<BuildingAnimationInfo> animationsInfos
	{
		get { return _animationsInfos;}
	}

	/// <summary>
	/// Return top center position of building texture
	/// </summary>
	/// <value>Position</value>
	virtual public Vector3 TopCenterPositionOfMainTexture
	{
		get
		{
			// Half the height is added to the center. For example, a center y of 2 and an extents
			// y of 1.5 give a top y of 3.5.
			Vector3 pos = _renderer.bounds.center + new Vector3(0, _renderer.bounds.extents.y, 0);
			return pos;
		}
	}

	public Vector3 GetCenterOfTexture()
	{
		if (_renderer != null)
			return _renderer.bounds.center;
		return Vector3.zero;
	}

	/// <summary>
	/// Gets or sets the texture path. Use to assign various textures for different buildings.
	/// </summary>
	/// <value>The texture path.</value>
	public string TexturePath
	{
		get { return _texturePath; }
		set
		{
			_texturePath = value;
			if (_extraTextures == null || _extraTextures.Count <= 0)
				return;

			for (int i = 0; i < _extraTextures.Count; ++i)
				_extraTextures[i].TexturePath = value;
		}
	}

	/// <summary>
	/// Gets or sets the alpha value for Fog of War
	/// </summary>
	/// <value>The alpha value.</value>
	public float Alpha
	{
		get { return _alpha; }
		set
		{
			_alpha = value;
			// Renderer.material gives this renderer its own material instance, so other buildings
			// do not fade.
			_renderer.material.SetFloat ("Opacity", value);
			if (_extraTextures == null || _extraTextures.Count <= 0)
				return;

			for (int i = 0; i < _extraTextures.Count; ++i)
				_extraTextures[i].Alpha = value;
		}
	}

	protected virtual void OnEnable()
	{

		// The texture is reloaded from Resources only when it is missing or the serialized name
		// has changed since it was last applied.
		if (_textureName != string.Empty && (_texture == null || _currentTextureName != _textureName))
		{
			_texture = (Texture)Resources.Load(TexturePath + _textureName, typeof(Texture));
			if (_texture != null && _renderer != null)
			{
				_currentTextureName = _textureName;
				_renderer.material = new Material(ScriptableSingleton<BuildingsSettings>.Instance.DefaultMaterial);
				_renderer.material.mainTexture = _texture;
			}
		}

		// extra
		if (_extraTextures == null || _extraTextures.Count <= 0)
			return;

		for (int i = 0; i < _extraTextures.Count; ++i)
		{
			// Extra layers are turned on first, so their own OnEnable loads their texture before
			// the hidden-by-default ones are hidden again.
			_extraTextures[i].gameObject.SetActive(true);
			if (_extraTextures[i].isHiddenByDefault)
				_extraTextures[i].Hide();
		}
	}

	private void OnDisable()
	{
		if (_doNotDestroyTexture)
		{
			_doNotDestroyTexture = false;
			return;
		}
		if (_texture != null)
		{
			_texture = null;
		}

		// extra
		if (_extraTextures == null || _extraTextures.Count <= 0)
			return;
		for (int i = 0; i < _extraTextures.Count; ++i)
		{
			_extraTextures[i].gameObject.SetActive(false);
		}
	}

    /// <summary>
    ///     Switchs texture to selected state
    /// </summary>
    /// <param name="state">The state.</param>
    public void SetSelectedState(bool state, Material selectedMaterial)
    {
		if (!string.IsNullOrEmpty(_textureName))
		{
			if (state)
			{
				// The current material is copied before the swap so that deselecting can restore
				// it. The selection material takes its main texture from this copy.
				_savedMaterial = new Material(_renderer.material);
				_renderer.material = selectedMaterial;
				_renderer.material.mainTexture = _savedMaterial.mainTexture;
				_renderer.material.SetFloat("isAnimated", 1.0f);
			}
			else
			{
				if (_savedMaterial != null)
				{
					// This restores a new copy of the material saved at selection. If nothing was
					// selected before, the current material stays.
					_renderer.sharedMaterial = new Material(_savedMaterial);
				}
				_renderer.material.SetFloat("isAnimated", 0.0f);
			}
		}

        if (_extraTextures == null || _extraTextures.Count <= 0)
            return;

        for (int i = 0; i < _extraTextures.Count; ++i)
            _extraTextures[i].SetSelectedState(state, selectedMaterial);
    }

	/// <summary>
	/// Get parent Transform for animation, which can be added
	/// </summary>
	/// <returns>The animation parent.</returns>
	public virtual Transform GetAnimationParent(int index)
	{
		// The index must be within _animationsInfos.
		return _animationsInfos[index].gameObject.transform;
	}

	/// <summary>
	/// Removes the lost animations, which was set.
	/// </summary>
	/// <returns><c>true</c>, if removal was successful, <c>false</c> otherwise.</returns>
	public virtual bool RemoveLostAnimations()
	{
		var couldRemoveSomething = false;
		for (int index = 0; index < animationsInfos.Count; ++index)
		{
			// Only the first child of each slot is destroyed, and only if it is active.
			if (GetAnimationParent(index).childCount > 0 && 
				GetAnimationParent(index).GetChild(0).gameObject.activeSelf)
			{
				GameObject.DestroyObject(GetAnimationParent(index).GetChild(0).gameObject);
				couldRemoveSomething = true;
			}
		}
		return couldRemoveSomething;
	}

	/// <summary>
	/// Pause animation in case of conditions (Sun School with GVG blooming day)
	/// </summary>
	public virtual void PauseAnimation()
	{
	}
	#endregion

	#region Private Methods.

	#region Texture.

	/// <summary>
	/// Gets texture name.
	/// </summary>
	/// <value>Texture name.</value>
	public string GetTextureName
	{
		get { return _textureName; }
	}

	private void SetNewTexture(Texture2D texture)
	{
		_texture = texture;
		if (_texture != null && _renderer != null)
		{
			_renderer.material = new Material(ScriptableSingleton<BuildingsSettings>.Instance.DefaultMaterial);
			_renderer.material.mainTexture = _texture;
		}
	}

	/// <summary>
	/// Callback that is called when texture is loaded.
	/// </summary>
	/// <param name="request">The finished request.</param>
	private void ResourceLoaded(CachedResourceRequest<Texture2D> request)
	{
		// Only the latest request may set the texture, because each new request raises
		// _currentRequestId and older callbacks no longer match. Failed loads also keep the old
		// texture.
		if (_currentRequestId == request.requestId && string.IsNullOrEmpty(request.error))
		{
			SetNewTexture(request.resource);
		}

		// This runs for every finished request, whatever its id or error, so a building hidden for
		// loading is shown again even when its texture is kept.
		if (_waitForTextureLoad)
		{
			_renderer.enabled = true;
		}
	}

	public void CallTextureRequest (object type, int level, EFractionType faction)
	{
		// The building is hidden only if it is visible now. A building hidden for another reason
		// is not turned on when the load ends.
		if (_renderer.enabled)
		{
			_renderer.enabled = false;
			_waitForTextureLoad = true;
		}
		
		// The id starts at 1, so the first request gets id 2. It is raised before the call so that
		// a callback made during the call still matches.
		_currentRequestId++;
		var _newBundlePath = ScriptableSingleton<BuildingsSettings>.Instance.GetBundlePath(type, level, faction);
		_currentResourceRequest = ResourcesManager.Instance.RequestResource<Texture2D>(_newBundlePath, ResourceLoaded, _currentRequestId);
	}

	public void CallTextureExtraRequest (object type, int level, EFractionType faction, int index)
	{
		if (_renderer.enabled)
		{
			_renderer.enabled = false;
			_waitForTextureLoad = true;
		}

		_currentRequestId ++;
		var _newBundlePath = ScriptableSingleton<BuildingsSettings>.Instance.GetBundleExtraPath(type, level, faction, index);
		_currentResourceRequest = ResourcesManager.Instance.RequestResource<Texture2D>(_newBundlePath, ResourceLoaded, _currentRequestId);
	}

	/// <summary>
	/// На сцене потом память чистится через ResourceManager (в прошлом So), поэтому, когда выходим с игры
	/// ресурсы UnityEngine.Texture2D просто теряются стандартным функционалом.
	/// 
	/// В каких-то случаях мы не обнуляем ресурсы у текстуры ручками. Поэтому, при выходе с игры (закрытии программы)
	/// мы этим не заморачиваемся.
	/// </summary>
	public void OnDestroy()
	{
		// While the application is quitting, the resource is not freed. Only the latest request is
		// freed.
		if (!ConstConfig.applicationIsQuitting && _currentResourceRequest != null)
			ResourcesManager.Instance.FreeResource<Texture2D>(_currentResourceRequest);
	}
	#endregion

	#region Visibility.

	/// <summary>
	///     Shows the texture.
	/// </summary>
	public void Show()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	///     Hides the texture.
	/// </summary>
	public void Hide()
	{
		// This flag makes the next OnDisable keep _texture and leave the extra layers' active
		// state alone. OnDisable clears it, so it lasts for one disable only.
		_doNotDestroyTexture = true;
		gameObject.SetActive(false);
	}

	public void ShowTextureInSet()
	{
		// Show runs before Hide, so OnEnable loads the texture even for layers that end up hidden.
		Show ();
		if (isHiddenByDefault)
			Hide ();
	}
	#endregion
	#endregion
}
