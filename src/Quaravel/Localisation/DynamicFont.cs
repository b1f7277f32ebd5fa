/*
 * Renders a text string, either set directly or looked up through the localisation system, into
 * quad meshes for glyphs and emojis, which it hands to a mesh or canvas renderer. Each property
 * setter stores its value and calls Refresh. Refresh builds the shared emoji data once, resolves
 * the font from the settings entry, pre-processes the text for the chosen wrap mode, and calls
 * BuildMesh. BuildMesh walks rich-text, emoji and plain tokens, adds four vertices and six indices
 * per quad, records a vertex range for each line, and then shifts the vertices for alignment and
 * anchoring. A refresh asked for while the object is inactive, or while another refresh is
 * running, only sets a flag, and LateUpdate acts on that flag later; a font texture rebuild sets
 * the same flag. The serialization callbacks keep the renderer in one of two typed fields, because
 * Unity does not serialize the interface field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Quaravel.Localisation
{
    /// <summary>
    /// ExecuteInEditMode makes Awake, Start, LateUpdate and OnDestroy run in the editor too, so
    /// Refresh also runs outside play mode; that is why several paths check Application.isPlaying
    /// before touching localisation events.
    /// </summary>
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    public class DynamicFont : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Holds a value only while Unity serializes the component; OnBeforeSerialize fills the one
        /// field that matches _rendererType, and OnAfterDeserialize moves it back into _renderer
        /// and clears both.
        /// </summary>
        [SerializeField] private MeshDynamicFontRenderer _serializationMeshRenderer;

        [SerializeField] private CanvasDynamicFontRenderer _serializationCanvasRenderer;

        /// <summary>
        /// Multiplies the font size on each newline in BuildMesh: at size 20 and 1.5, every line
        /// starts 30 units below the previous one.
        /// </summary>
        [SerializeField]private float _lineSpacing = 1.5f;

        /// <summary>
        /// A tab advances by the space glyph's advance times this value, in BuildMesh, GetTextWidth
        /// and CharacterCutLine alike.
        /// </summary>
        [SerializeField]private float _tabSize = 4;

        [SerializeField]private bool _richText = true;

        /// <summary>
        /// NONE keeps the text as is; WORD inserts newlines at word boundaries; SHRINK joins all
        /// lines and scales the font down to fit; CHARACTER_CUT truncates at the character that
        /// crosses the width; WORD_CUT truncates at the first word that does not fit.
        /// </summary>
        public enum WrapType
        {
            NONE,
            WORD,
            SHRINK,
            CHARACTER_CUT,
            WORD_CUT
        }

        /// <summary>
        /// Created lazily by the EmojiMaterial getter and destroyed in OnDestroy; it is owned by
        /// this component and not shared.
        /// </summary>
        [SerializeField] private Material _emojiMaterial;

        [SerializeField] private TextAnchor _anchor = TextAnchor.MiddleCenter;

        [SerializeField] private Font _currentFont;

        /// <summary>
        /// Zero means "use the font's own size" (DefaultFontSize). BuildMesh clamps negatives to
        /// zero, and MakePixelPerfect overwrites the value.
        /// </summary>
        [SerializeField] private int _fontSize;

        [SerializeField] private FontStyle _fontStyle;

        [SerializeField] private TextAlignment _alignment;

        [SerializeField]
        private Color _textColor = Color.white;

        /// <summary>
        /// Index into DynamicFontSettings entries; Refresh resolves the font from it on every call,
        /// so changing it is how the font is switched.
        /// </summary>
        [SerializeField]
        private int _fontSettingsEntry;

        /// <summary>
        /// Acts as a one-shot request: Refresh calls MakePixelPerfect when it is set and clears it
        /// at the end of a completed refresh.
        /// </summary>
        [SerializeField]
        private bool _isPixelPerfect;

        [SerializeField] private WrapType _wrapType;

        /// <summary>
        /// World-space wrap box, used only by the mesh renderer; the canvas renderer takes its size
        /// from the RectTransform. Its height is rewritten from the text bounds after every
        /// anchored build.
        /// </summary>
        [SerializeField] private Vector3 _wrapSize = Vector2.one;

        [SerializeField] private Vector3 _wrapSizeCenter = Vector2.zero;

        /// <summary>
        /// Uniform scale applied through Renderer.Scale. SHRINK mode and MakePixelPerfect overwrite
        /// it, so a value set by hand lasts only until one of those runs.
        /// </summary>
        [SerializeField] private float _fontScale = 1;

        /// <summary>
        /// Upper limit that SHRINK mode applies to _fontScale; the setter clamps it to the range 0
        /// to 1.
        /// </summary>
        [SerializeField] private float _maxFontScale = 1;

        [SerializeField] private bool _isLocalised;

        /// <summary>
        /// Text used when the font is not localised. When a localised value is present, Refresh
        /// overwrites this field with the translated string, so TextToRender reads back what is
        /// shown.
        /// </summary>
        [SerializeField] private string _renderedText = String.Empty;

        [SerializeField] private string _localisedKey = String.Empty;

        private IDynamicFontRenderer _renderer;

        [SerializeField] private DynamicFontRendererType _rendererType;

        /// <summary>
        /// Factor from font units to mesh units, set by Refresh to 0.1 for the canvas renderer and
        /// 1 for the mesh renderer. Vertices and GetTextWidth are multiplied by it.
        /// </summary>
        private float _textMeshScale = 0.1f;

        /// <summary>
        /// Deferred-refresh flag consumed by LateUpdate. It is set when Refresh is refused and when
        /// the font atlas is rebuilt.
        /// </summary>
        private bool _shouldRefresh;
        /// <summary>
        /// Guards against re-entrant refreshes: while it is true, a non-forced Refresh only sets
        /// _shouldRefresh.
        /// </summary>
        private bool _isRefreshing;

        /// <summary>
        /// Reset to one at the start of BuildMesh and multiplied by _fontScale; it is pushed to
        /// Renderer.Scale once the mesh data has been sent.
        /// </summary>
        private Vector3 _uniformFontScale = Vector3.one;

        private bool _verboseLogging;

        [SerializeField]private LocalisedValueData _localisedValue;

        /// <summary>
        /// Format arguments from the last Localise call, reused by OnCultureChanged so a culture
        /// switch re-formats with the same values.
        /// </summary>
        [SerializeField]private object[] _localisedArguments;

        /// <summary>
        /// Keeps RegisterFontRebuiltCallback from adding the handler twice to the static
        /// Font.textureRebuilt event.
        /// </summary>
        private bool _registeredOnFontRebuiltCallback;
        /// <summary>
        /// Bounds of the last built vertices. The first quad of a build resets it,
        /// CalculateAnchorAndReposition replaces it with the bounds of the moved vertices, and the
        /// end of BuildMesh scales it by _fontScale.
        /// </summary>
        private Bounds _bounds;
        /// <summary>
        /// Reused buffer for GetWorldCorners, allocated once with four entries.
        /// </summary>
        private Vector3[] _rectWorldCorners;
        private Bounds _rectTransformWorldBounds;
        /// <summary>
        /// Static, so it is shared by every DynamicFont: the first successful Refresh builds it
        /// from the settings, and it supplies the emoji atlas, the texture size and the tokenizer.
        /// </summary>
        private static DynamicFontMeshData _dynamicFontMeshData = null;

        /// <summary>
        /// The cast below needs _renderer's concrete type to match _rendererType; CreateRenderer
        /// and the RendererType setter keep the two in step.
        /// </summary>
        public void OnBeforeSerialize()
        {
            _serializationMeshRenderer = null;
            _serializationCanvasRenderer = null;
            if (_renderer != null)
            {
                if (_rendererType == DynamicFontRendererType.CanvasRenderer)
                {
                    _serializationCanvasRenderer = (CanvasDynamicFontRenderer) _renderer;
                }
                else
                {
                    _serializationMeshRenderer = (MeshDynamicFontRenderer) _renderer;
                }
            }
        }

        /// <summary>
        /// Runs after Unity loads the serialized fields and picks the typed field that matches the
        /// stored renderer type, so _renderer is restored without serializing an interface.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (_rendererType == DynamicFontRendererType.CanvasRenderer)
            {
                _renderer = _serializationCanvasRenderer;
            }
            else
            {
                _renderer = _serializationMeshRenderer;
            }

            // Cleared so that _renderer is the only live reference outside serialization.
            _serializationMeshRenderer = null;
            _serializationCanvasRenderer = null;
        }

        /// <summary>
        /// Assigning a font unregisters the rebuilt handler for the old font and registers it for
        /// the new one. The event is static, so the handler filters by font in
        /// OnFontTextureRefreshed. Assigning null leaves the handler unregistered.
        /// </summary>
        private Font CurrentFont
        {
            get { return _currentFont; }
            set
            {
                if (_currentFont != null)
                {
                    UnregisterFontRebuiltCallback();
                }

                _currentFont = value;

                if (_currentFont != null)
                {
                    RegisterFontRebuiltCallback();
                }
            }
        }

        /// <summary>
        /// Gets or sets the font style.
        /// </summary>
        public FontStyle CurrentFontStyle
        {
            get { return _fontStyle; }
            set 
            {
                _fontStyle = value;
                Refresh();
            }
        }

        /// <summary>
        /// Gets the used default font size.
        /// </summary>
        public int DefaultFontSize
        {
            get
            {
                // Returns 0 with no font; BuildMesh uses this value whenever _fontSize is 0.
                if (CurrentFont == null)
                {
                    return 0; 
                }

                return CurrentFont.fontSize;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether rich text mode is enabled.
        /// </summary>
        public bool RichText
        {
            get { return _richText; }
            set 
            { 
                _richText = value;
                Refresh();
            }
        }

        /// <summary>
        /// In play mode the setter subscribes to or unsubscribes from culture changes only when the
        /// flag really changes, so setting the same value again does not register twice. In edit
        /// mode only the flag is stored.
        /// </summary>
        public bool IsLocalised
        {
            get { return _isLocalised; }
            set
            {
                if (Application.isPlaying)
                {
                    if (_isLocalised && !value)
                    {
                        this.UnregisterCultureChangedEvent(OnCultureChanged);
                    }
                    else if (!_isLocalised && value)
                    {
                        this.RegisterCultureChangedEvent(OnCultureChanged, LocalisationManager.Priority.Low);
                    }
                }

                _isLocalised = value;
                Refresh();
            }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the current font scale.
        /// </summary>
        public float FontScale
        {
            get { return _fontScale; }
            set
            {
                _fontScale = value;
                Refresh();
            }
        }

        /// <summary>
        /// Get or sets the max font scale multiplier thats used for shrinking.
        /// </summary>
        public float MaxFontScale
        {
            get { return _maxFontScale; }
            set
            {
                _maxFontScale = value;
                // Keeps the shrink limit between 0 and 1, so SHRINK can never enlarge the text
                // past its natural size.
                _maxFontScale = Mathf.Clamp(_maxFontScale, 0f, 1f);
                Refresh();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this font should render "pixel perfect"
        /// </summary>
        public bool ShouldRenderPixelPerfect
        {
            get { return _isPixelPerfect; }
            set
            {
                _isPixelPerfect = value;
                // Resets the scale before the refresh so MakePixelPerfect starts from 1. It then
                // overwrites _fontScale only if it finds a camera.
                _fontScale = 1;
                Refresh();
            }
        }

        /// <summary>
        /// Only gates the log lines written when a glyph is missing in BuildMesh; changing it does
        /// not trigger a refresh.
        /// </summary>
        public bool VerboseLogging
        {
            get { return _verboseLogging; }
            set { _verboseLogging = value; }
        }

        /// <summary>
        /// Gets or sets the way the text should be wrapped
        /// </summary>
        public WrapType Wrapping
        {
            get { return _wrapType; }
            set 
            { 
                _wrapType = value;
                Refresh();
            }
        }

        /// <summary>
        /// Gets the returned Wrap Size center world point
        /// </summary>
        public Vector3 WrapSizeCenter
        {
            get
            {
                // Canvas mode uses the centre of the RectTransform's world bounding box. Other
                // modes recompute the centre from the anchor and the wrap size, and cache it in
                // _wrapSizeCenter.
                switch (_rendererType)
                {
                    case DynamicFontRendererType.CanvasRenderer:
                        UpdateRectTransformBounds();
                        return _rectTransformWorldBounds.center;
                    default:
                        _wrapSizeCenter = CalculateWrapSizeCenterPoint(Vector3.one);
                        return _wrapSizeCenter;
                }
            }
        }

        /// <summary>
        /// Gets or sets the wrap size.
        /// </summary>
        public Vector3 WrapSize
        {
            get
            {
                // For the canvas renderer the size is the world-space bounding box of the rect's
                // four corners, so a rotated rect reports the extent of its axis-aligned
                // projection.
                switch (_rendererType)
                {
                    case DynamicFontRendererType.CanvasRenderer:
                        UpdateRectTransformBounds();
                        Vector3 size = _rectTransformWorldBounds.size;
                        return size;
                    default:
                        return _wrapSize;
                }
            }
            set
            {
                // In canvas mode the assigned value is ignored because the rect sets the size; a
                // refresh still happens.
                switch (_rendererType)
                {
                    case DynamicFontRendererType.CanvasRenderer:
                        break;
                    default:
                        SetWrapSize(value);
                        break;
                }

                Refresh();
            }
        }

        //Wraps all 4 corners of the wow set so we always get the max width and height
        private void UpdateRectTransformBounds()
        {
            // Expects a RectTransform on the object. Taking the min and max over all four world
            // corners yields an axis-aligned box, whatever the rect's rotation.
            RectTransform rectTransform = GetComponent<RectTransform>();

            // Reuses the buffer across calls; GetWorldCorners needs exactly four slots.
            if (_rectWorldCorners == null || _rectWorldCorners.Length < 4)
            {
                _rectWorldCorners = new Vector3[4];
            }

            rectTransform.GetWorldCorners(_rectWorldCorners);

            Vector3 min = Vector3.Min(_rectWorldCorners[0], _rectWorldCorners[1]);
            min = Vector3.Min(min, _rectWorldCorners[2]);
            min = Vector3.Min(min, _rectWorldCorners[3]);

            Vector3 max = Vector3.Max(_rectWorldCorners[0], _rectWorldCorners[1]);
            max = Vector3.Max(max, _rectWorldCorners[2]);
            max = Vector3.Max(max, _rectWorldCorners[3]);

            _rectTransformWorldBounds.SetMinMax(min, max);
        }

        /// <summary>
        /// Clamps width and height to at least 0.1 and forces depth to 1. With wrapping on, the
        /// height is raised to at least one line: FontSize 20, _textMeshScale 1 and FontScale 0.5
        /// give 10, and if the last bounds were 35 high the height becomes 35.
        /// </summary>
        private void SetWrapSize(Vector3 pDesiredWrapSize)
        {
            _wrapSize = pDesiredWrapSize;

            _wrapSize.x = Mathf.Max(0.1f, _wrapSize.x);
            _wrapSize.y = Mathf.Max(0.1f, _wrapSize.y);
            _wrapSize.z = 1;

            if (_wrapType != WrapType.NONE)
            {
                // _textMeshScale here is whatever the most recent Refresh set, so the same font
                // size yields a height ten times smaller in canvas mode.
                _wrapSize.y = Mathf.Max(FontSize*(_textMeshScale*FontScale), _bounds.size.y);
            }
        }

        public float LineSpacing
        {
            get { return _lineSpacing; }
            set
            {
                _lineSpacing = value;
                Refresh();
            }
        }

        public float TabSize
        {
            get { return _tabSize; }
            set
            {
                _tabSize = value;
                Refresh();
            }
        }

        /// <summary>
        /// Gets the localisation key.
        /// </summary>
        public string LocalisedKey
        {
            get { return _localisedKey; }
            set
            {
                // Goes through Localise with no arguments, which replaces any stored format
                // arguments with null.
                _localisedKey = value;
                Localise(_localisedKey);
            }
        }

        /// <summary>
        /// Gets or sets the text to render.
        /// </summary>
        public string TextToRender
        {
            get { return _renderedText; }
            set 
            { 
                // The value is stored even when the font is localised; the next Refresh overwrites
                // it again if a localised value is loaded.
                _renderedText = value;

                if (_isLocalised && Application.isPlaying)
                { //Don't allow the converted value to be used directly in-game
                    Debug.LogError("This font is set to be localised! You should not set the TextToRender directly. Either set IsLocalised to false, set the LocalisedKey or use the Localise method");
                }
                Refresh();
            }
        }

        public TextAnchor Anchor
        {
            get { return _anchor; }
            set
            {
                _anchor = value;
                Refresh();
            }
        }

        public TextAlignment Alignment
        {
            get { return _alignment; }
            set
            {
                _alignment = value;
                Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        public Color TextColor
        {
            get { return _textColor; }
            set 
            { 
                _textColor = value;
                Refresh();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance should use the bidi algorithm. This triggers on of two circumstances:
        /// If the Application is not playing, or if the IsLocalised property is set to false, or the CurrentlyLoadedCulture is a right-to-left language.
        /// </summary>
        /// <value><c>true</c> if this instance should use bidi algorithm; otherwise, <c>false</c>.</value>
        private bool ShouldRunBidiAlgorithm { get { return !IsLocalised || !Application.isPlaying || (IsLocalised && LocalisationManager.HasInstance && LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft); } }

        public int SelectedFontEntry
        {
            get { return _fontSettingsEntry; }
            set 
            { 
                _fontSettingsEntry = value;
                Refresh();
            }
        }

        private Material EmojiMaterial
        {
            get
            {
                // Rebuilds the material when it is missing or has lost its shader, and destroys
                // the stale instance first. The atlas comes from the static mesh data, so this
                // must run after Refresh has built that data; BuildMesh is the caller and is
                // reached only from Refresh.
                if (_emojiMaterial == null || _emojiMaterial.shader == null)
                {
                    if (_emojiMaterial != null)
                    {
                        DestroyImmediate(_emojiMaterial);
                    }

                    Shader emojiShader = null;
                    if (DynamicFontSettings.Instance != null)
                    {
                        emojiShader = DynamicFontSettings.Instance.EmojiShader;
                        _emojiMaterial = new Material(emojiShader);
                        _emojiMaterial.name = "Default Emoji Material";
                        _emojiMaterial.mainTexture = _dynamicFontMeshData.EmojiAtlas;
                    }
                    else
                    {
                        // Without settings the getter returns null, and the renderer then receives
                        // a null emoji material.
                        Debug.LogWarning("Could not find a valid shader for drawing emojis! Emojis will not be drawn");
                    }
                }

                return _emojiMaterial;
            }
        }

        /// <summary>
        /// Gets the dynamic font renderer.
        /// </summary>
        /// <value>The dynamic font renderer.</value>
        /// <returns>The dynamic font renderer.</returns>
        public IDynamicFontRenderer Renderer
        {
            get
            {
                // Lazily creates the renderer that matches _rendererType, so any code path that
                // reads Renderer gets a non-null instance.
                if (_renderer == null)
                {
                    CreateRenderer();
                }
                
                // Binds the renderer to this object's transform, or to its RectTransform in canvas
                // mode, whenever the binding is missing, for example after deserialization.
                if (_renderer.DynamicFontTransform == null)
                {
                    switch (_rendererType)
                    {
                        case DynamicFontRendererType.CanvasRenderer:
                            _renderer.DynamicFontTransform = GetComponent<RectTransform>();
                            break;
                        default:
                            _renderer.DynamicFontTransform = transform;
                            break;
                    }
                }
                
                return _renderer;
            } 
        }

        /// <summary>
        /// Gets or sets the dynamic font renderer type.
        /// </summary>
        public DynamicFontRendererType RendererType
        {
            get { return _rendererType; }
            set
            { 
                // Switching type tears down the old renderer and nulls it so the Renderer getter
                // builds the new kind; assigning the current type does nothing and does not
                // refresh.
                bool shouldRefresh = false;

                if (value != _rendererType)
                {
                    if (_renderer != null)
                    {
                        _renderer.OnDestroy();
                    }

                    _renderer = null;
                    shouldRefresh = true;
                }

                _rendererType = value;

                if (shouldRefresh)
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Canvas rendering needs a RectTransform. Without one it logs an error, falls back to a
        /// mesh renderer and rewrites _rendererType, so serialization and later casts agree with
        /// the actual renderer.
        /// </summary>
        private void CreateRenderer()
        {
            switch (_rendererType)
            {
                case DynamicFontRendererType.CanvasRenderer:
                    RectTransform rTransform = GetComponent<RectTransform>();
                    if (rTransform == null)
                    {
                        Debug.LogError("DynamicFont: CanvasRenderer type need to be created with a rect transform! Reverting to MeshRenderer.");
                        _renderer = new MeshDynamicFontRenderer(transform);
                        _rendererType = DynamicFontRendererType.MeshRenderer;
                    }
                    else
                    {
                        _renderer = new CanvasDynamicFontRenderer(rTransform);
                    }
                    break;
                default:
                    _renderer = new MeshDynamicFontRenderer(transform);
                    break;
            }
        }

        private void Awake()
        {
            // Clears the re-entrancy guard so the first refresh after load is not deferred.
            _isRefreshing = false;
            if (Application.isPlaying && IsLocalised && !string.IsNullOrEmpty(LocalisedKey))
            {
                // Resolves the key up front in play mode so that the first Refresh, from Start,
                // already shows the translated string.
                _localisedValue = LocalisationStringExtensions.Localise(LocalisedKey);
            }

            if (Application.isPlaying && IsLocalised)
            {
                // Registered here because the inspector can enable IsLocalised without going
                // through the property setter, which is where the event is otherwise registered.
                this.RegisterCultureChangedEvent(OnCultureChanged, LocalisationManager.Priority.Low);
            }
        }

        private void OnDestroy()
        {
            // Mirrors the registration in Awake and in the IsLocalised setter.
            if (IsLocalised)
            {
                this.UnregisterCultureChangedEvent(OnCultureChanged);
            }

            if (_emojiMaterial != null)
            {
                DestroyImmediate(_emojiMaterial);
            }

            // Reading Renderer creates a renderer if none exists, and that renderer is then
            // released at once.
            Renderer.OnDestroy();

            UnregisterFontRebuiltCallback();
        }

        private void Start()
        {
            // The first full build happens in Start, after Awake has resolved any localised value.
            RegisterFontRebuiltCallback();
            Refresh();
        }

        private void OnCultureChanged(QuaravelCultureInfo cultureInfo)
        {
            // Re-runs Localise with the stored key and arguments so the new culture's text is
            // fetched and the mesh is rebuilt.
            if (IsLocalised && !string.IsNullOrEmpty(LocalisedKey))
            {
                Localise(LocalisedKey, _localisedArguments);
            }
        }

        private void LateUpdate()
        {
            // The flag is cleared before the call, so a refresh that schedules another one (for
            // example when requesting characters rebuilds the atlas) runs again on the next frame
            // instead of being lost.
            if (_shouldRefresh)
            {
                _shouldRefresh = false;
                Refresh();
            }
        }

        private void RegisterFontRebuiltCallback()
        {
            if (!_registeredOnFontRebuiltCallback)
            {
                // Font.textureRebuilt is a static event raised for every font, so one registration
                // per component covers whichever font is current.
                Font.textureRebuilt += OnFontTextureRefreshed;
                _registeredOnFontRebuiltCallback = true;
            }
        }

        private void UnregisterFontRebuiltCallback()
        {
            // Removal is unconditional; removing a handler that is not subscribed has no effect on
            // a C# event.
            Font.textureRebuilt -= OnFontTextureRefreshed;
            _registeredOnFontRebuiltCallback = false;
        }

        private void OnFontTextureRefreshed(Font pRefreshedFont)
        {
            //Only update the mesh if the refreshed font is the same font we are drawing.
            if (_currentFont == pRefreshedFont)
            {
                // Only the font this component draws with causes a rebuild; rebuilds of other
                // fonts' atlases are ignored.
                OnFontTextureRefreshed();
            }
        }

        private void OnFontTextureRefreshed()
        {
            // Only marks the mesh as dirty: the stored glyph UVs point into the old atlas layout,
            // and LateUpdate regenerates them on the next frame.
            _shouldRefresh = true;
        }

        public void Localise(string pStringKey)
        {
            Localise(pStringKey, null);
        }

        /// <summary>
        /// Marks the font as localised, stores the key and arguments, and resolves the key when a
        /// LocalisationManager exists. An argument array that is empty is treated like null.
        /// </summary>
        public void Localise(string pStringKey, params object[] pArgs)
        {
            //It's possible for the class to be localised via the inspector and not flipping this value in code 
            if (Application.isPlaying && !_isLocalised)
            {
                // Subscribes only on the change from non-localised to localised, which mirrors the
                // IsLocalised setter, so repeated Localise calls do not stack handlers.
                this.RegisterCultureChangedEvent(OnCultureChanged, LocalisationManager.Priority.Low);
            }
            _isLocalised = true;
            _localisedArguments = pArgs;
            _localisedKey = pStringKey;

            // _isLocalised was just set to true, so in practice this tests for a non-empty key and
            // a running manager.
            if (!string.IsNullOrEmpty(pStringKey) && _isLocalised && LocalisationManager.HasInstance)
            {
                if (_localisedArguments != null && _localisedArguments.Length > 0)
                {
                    _localisedValue = pStringKey.Localise(pArgs);
                }
                else
                {
                    _localisedValue = pStringKey.Localise();
                }
            }
            else
            {
                // Without a manager or a key, the key string itself is shown as the text.
                _renderedText = _localisedKey;
            }
            Refresh();
        }

        public void Refresh(bool pForce = false)
        {
            // Only the object's own active flag is checked, not the hierarchy. A pForce call
            // bypasses the re-entrancy guard but not the inactive check; a refused call is retried
            // by LateUpdate.
            if (this.gameObject.activeSelf == false || (_isRefreshing && pForce == false))
            {
                _shouldRefresh = true;
                return;
            }

            // Builds the shared emoji data once for all instances. It uses the iOS emoji texture
            // on the iPhone player and the Android one on every other platform, the editor
            // included.
            if (_dynamicFontMeshData == null)
            {
                if (DynamicFontSettings.Instance == null)
                {
                    Debug.LogError("Cannot use the DynamicFont class without a settings file available.");
                    return;
                }

                if (DynamicFontSettings.Instance.EmojiTextData == null)
                {
                    // Without emoji text data the refresh quietly stops and nothing is drawn; no
                    // error is logged.
                    return;
                }

                _dynamicFontMeshData = new DynamicFontMeshData(
                    DynamicFontSettings.Instance.EmojiTextData.text,
                    Application.platform == RuntimePlatform.IPhonePlayer
                        ? DynamicFontSettings.Instance.IOSEmojiTexture
                        : DynamicFontSettings.Instance.AndroidEmojiTexture);
            }
            // From here until every return below, _isRefreshing blocks nested non-forced
            // refreshes, such as setters called from inside the build.
            _isRefreshing = true;

            // Empty text hides the renderer instead of building an empty mesh; _isRefreshing is
            // cleared before returning so later refreshes still run.
            if (DynamicFontSettings.Instance == null ||
                string.IsNullOrEmpty(_renderedText))
            {
                if (Renderer.IsActive)
                {
                     Renderer.IsActive = false;
                }

                _isRefreshing = false;
                return;
            }

            if (_isPixelPerfect)
            {
                // Runs before the wrap logic, so SHRINK sees the pixel-perfect font size and
                // scale.
                MakePixelPerfect();
            }

            if (_rendererType == DynamicFontRendererType.CanvasRenderer)
            {
                // Canvas geometry is built at one tenth of font units, while mesh geometry uses
                // font units directly.
                _textMeshScale = 0.1f;
            }
            else
            {
                _textMeshScale = 1f; 
            }


            string renderText = _renderedText;
            // A loaded localised value wins over any text set directly, and it is written back so
            // TextToRender returns what is displayed.
            if (this.IsLocalised && LocalisationManager.HasInstance && _localisedValue != null)
            {
                renderText = _localisedValue.UnconvertedStringValue;
                _renderedText = renderText;
            }

            // The font is looked up again on every refresh; assigning it through CurrentFont moves
            // the atlas-rebuild subscription with it.
            Font currentFont = DynamicFontSettings.Instance.GetEntry(_fontSettingsEntry).Font;

            if (currentFont != CurrentFont)
            {
                CurrentFont = currentFont;
            }

            if (_wrapType == WrapType.WORD)
            {
                BuildMesh(CurrentFont, WordWrapText(renderText));
            }
            else if(_wrapType == WrapType.CHARACTER_CUT)
            {
                //Perform an initial prepass of the text, truncating the result.
                //Then perform the now normal BuildMesh operation
                StringBuilder buffer = new StringBuilder();
                // CharacterCutLine adds raw advances times _fontScale without _textMeshScale, so
                // in canvas mode the world width is multiplied by 10 to match the 0.1 geometry
                // factor.
                float wrapXWidth = WrapSize.x;
                if (_rendererType == DynamicFontRendererType.CanvasRenderer)
                {
                    wrapXWidth *= 10;
                }
                CharacterCutLine(renderText, buffer, wrapXWidth);
                BuildMesh(CurrentFont, buffer.ToString());
            }
            else if( _wrapType == WrapType.WORD_CUT)
            {
                StringBuilder buffer = new StringBuilder();
                // WORD_CUT measures with GetTextWidth, which already includes _textMeshScale, so
                // the width is used without the canvas factor.
                WordCutLine(renderText, buffer, WrapSize.x);
                BuildMesh(CurrentFont, buffer.ToString());
            }
            else if (_wrapType == WrapType.SHRINK)
            {
                // SHRINK joins lines with spaces and measures at scale 1, unless pixel-perfect
                // mode has just set a scale. The multiplier is wrap width over text width, capped
                // at 1: width 8 against wrap 5 gives 0.625. A zero text width gives infinity,
                // which the cap turns into 1.
                if (!_isPixelPerfect)
                {
                    // GetTextWidth multiplies by _fontScale, so the scale is reset first to get
                    // the unscaled width.
                    _fontScale = 1;
                }
                string shrinkText = renderText.Replace("\n", " ");
                float unscaledTextWidth = GetTextWidth(shrinkText);
                //ensure it's never > 1f (We never grow, only shrink)
                float calculatedScaleMultiplier = Mathf.Min(1f, WrapSize.x/unscaledTextWidth);

                if (_isPixelPerfect)
                {
                    _fontScale *= calculatedScaleMultiplier;
                }
                else
                {
                    _fontScale = calculatedScaleMultiplier;
                }
                // With the default _maxFontScale of 1 this changes nothing; lower values keep
                // shrunken text smaller still.
                _fontScale = Mathf.Min(_maxFontScale, _fontScale);
                
                BuildMesh(CurrentFont, shrinkText);
            }
            else
            {
                BuildMesh(CurrentFont, renderText);
            }

            // Pixel-perfect mode is a one-shot request and is consumed here.
            _isPixelPerfect = false;
            _isRefreshing = false;
        }

        /// <summary>
        /// Turns tokens into glyph and emoji quads in font units times _textMeshScale, starting at
        /// the origin and moving left to right and then downward per line. It then aligns and
        /// anchors the vertices and uploads both meshes to the renderer.
        /// </summary>
        private void BuildMesh(Font pFont, string pText)
        {
            if (pFont == null)
            {
                return;
            }

            // Negative sizes are treated as 0, which then means the font's default size.
            _fontSize = Mathf.Max(0, _fontSize);
            _uniformFontScale = Vector3.one;
            // The renderer's scale is reset to one during the build; the final _fontScale is
            // applied to it only after the mesh data has been sent.
            Renderer.Scale = _uniformFontScale;

            //If the fontsize is set to 0, use the default font size for the text mesh
            int size = _fontSize;
            if (_fontSize == 0)
            {
                size = DefaultFontSize;
            }

            _uniformFontScale *= _fontScale;


            // Loads M and space into the atlas before querying them, because GetCharacterInfo only
            // reports glyphs that are already in the texture. M drives emoji size and space drives
            // tab width.
            if (pFont.dynamic)
            {//Prepare the font to have 'M ' loaded, as that drives the line-height element
                //which is needed for all upcoming styling of lines and emojis
                pFont.RequestCharactersInTexture("M ", size, _fontStyle);
            }
            else
            {
                pFont.RequestCharactersInTexture("M ");
            }

            //Font Rendering Info
            List<Vector3> textVertices = new List<Vector3>();
            // Parallel per-vertex lists: each glyph adds four entries to textVertices, uvs and
            // fontColors, and six indices to triangles.
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            List<Color> fontColors = new List<Color>();

            //Emoji Rendering Info
            List<Vector3> emojiVertices = new List<Vector3>();
            List<Vector2> emojiUVs = new List<Vector2>();
            List<int> emojiTriangles = new List<int>();

            // currentVertex is the base index of the next glyph quad, and currentTriangle the base
            // index of the next emoji quad; each grows by 4 per quad because emojis live in their
            // own mesh.
            int currentVertex = 0;
            int currentTriangle = 0;
            float xPos = 0;
            float yPos = 0;

            // Both stacks are created only when the first opening tag appears, so text without
            // rich-text tags allocates neither.
            Stack<Color> alternateColorStack = null;
            Stack<FontStyle> fontStyleStack = null;

            Color currentColor = _textColor;
            FontStyle currentStyle = _fontStyle;
            // Stays false until the first quad of either kind, which tells AddVerticesToList to
            // restart _bounds at that quad instead of growing the previous build's bounds.
            bool firstQuad = false;

            // M's metrics set the emoji square: its height is the emoji side, and its minX and
            // maxY set the emoji's horizontal offset and top.
            CharacterInfo lineHeightInfo;
            if (pFont.dynamic)
            {
                pFont.GetCharacterInfo('M', out lineHeightInfo, size, _fontStyle);
            }
            else
            {
                pFont.GetCharacterInfo('M', out lineHeightInfo);
            }

            // These space metrics supply the tab advance used for tab characters below.
            CharacterInfo spaceCharInfo;
            if (pFont.dynamic)
            {
                pFont.GetCharacterInfo(' ', out spaceCharInfo, _fontSize, _fontStyle);
            }
            else
            {
                pFont.GetCharacterInfo(' ', out spaceCharInfo);
            }

            //Emoji Specfic
            Vector2 emojiSize = _dynamicFontMeshData.EmojiTextureSize;
            // Finished lines, each holding its width and its vertex ranges, which later drive
            // per-line alignment.
            List<RenderedLineInfo> renderedLinesData = new List<RenderedLineInfo>();
            RenderedLineInfo lineInfo = new RenderedLineInfo();
            ResetLineInfo(ref lineInfo);

            // Bidi reordering is requested only when ShouldRunBidiAlgorithm holds, which covers
            // right-to-left cultures and every non-localised or edit-mode case.
            IList<ITextMeshToken> tokens = _dynamicFontMeshData.CalculateTextMeshTokens(pText, _richText, ShouldRunBidiAlgorithm);
            for (int index = 0; index < tokens.Count; index++)
            {
                ITextMeshToken tToken = tokens[index];

                if (tToken.Type == TextTokenType.RichText)
                {
                    RichTextMeshToken meshToken = (RichTextMeshToken)tToken;

                    // An opening color tag pushes the current color and switches to a named color,
                    // or to a hex value of at least 8 characters; anything else falls back to the
                    // base color. A closing tag pops the stack, or returns to the base color when
                    // nothing is pushed.
                    if (meshToken.TextValue == "color")
                    {
                        if (meshToken.IsEndTag)
                        {
                            if (alternateColorStack != null && alternateColorStack.Count > 0)
                            {
                                currentColor = alternateColorStack.Pop();
                            }
                            else
                            {
                                currentColor = _textColor;
                            }
                        }
                        else
                        {
                            if (alternateColorStack == null)
                            {
                                alternateColorStack = new Stack<Color>();
                            }

                            alternateColorStack.Push(currentColor);

                            if (meshToken.TagAttributeValue.IsValidPlainTextColor())
                            {
                                currentColor = meshToken.TagAttributeValue.CreateFromPlainText();
                            }
                            else if (!string.IsNullOrEmpty(meshToken.TagAttributeValue) && meshToken.TagAttributeValue.IsValidHexSequence() && meshToken.TagAttributeValue.Length >= 8)
                            {
                                currentColor = meshToken.TagAttributeValue.CreateFromHex();
                            }
                            else
                            {
                                currentColor = _textColor;
                            }
                        }
                    }
                    else if (meshToken.TextValue == "i" || meshToken.TextValue == "b")
                    {
                        // A closing i or b tag is ignored unless the current style includes that
                        // attribute: closing </i> while the style is plain Bold changes nothing.
                        if (meshToken.IsEndTag)
                        {
                            if (!(meshToken.TextValue == "i" && (currentStyle == FontStyle.Italic || currentStyle == FontStyle.BoldAndItalic)) &&
                                !(meshToken.TextValue == "b" && (currentStyle == FontStyle.Bold || currentStyle == FontStyle.BoldAndItalic)))
                            {
                                continue;
                            }

                            if (fontStyleStack != null && fontStyleStack.Count > 0)
                            {
                                currentStyle = fontStyleStack.Pop();
                            }
                            else
                            {
                                currentStyle = _fontStyle;
                            }
                        }
                        else
                        {
                            if (fontStyleStack == null)
                            {
                                fontStyleStack = new Stack<FontStyle>();
                            }

                            fontStyleStack.Push(currentStyle);

                            FontStyle newStyle = FontStyle.Normal;
                            // Bold plus an opening i, or Italic plus an opening b, gives
                            // BoldAndItalic; every other opening i or b sets plain Italic or plain
                            // Bold, so an i tag inside BoldAndItalic yields Italic.
                            if (currentStyle == FontStyle.Bold && meshToken.TextValue == "i" ||
                                currentStyle == FontStyle.Italic && meshToken.TextValue == "b")
                            {
                                newStyle = FontStyle.BoldAndItalic;
                            }
                            else
                            {
                                newStyle = meshToken.TextValue == "i" ? FontStyle.Italic : FontStyle.Bold;
                            }

                            //We only need to refresh if we have actually changed the font style
                            if (currentStyle != newStyle)
                            {
                                // Reloads M and space in the new style, so emojis and tabs that
                                // follow use metrics matching the styled glyphs.
                                currentStyle = newStyle;
                                if (pFont.dynamic)
                                {
                                    pFont.RequestCharactersInTexture("M ", size, currentStyle);
                                    pFont.GetCharacterInfo('M', out lineHeightInfo, size, currentStyle);
                                    pFont.GetCharacterInfo(' ', out spaceCharInfo, size, currentStyle);
                                }
                                else
                                {
                                    pFont.RequestCharactersInTexture("M ");
                                    pFont.GetCharacterInfo('M', out lineHeightInfo);
                                    pFont.GetCharacterInfo(' ', out spaceCharInfo);
                                }
                            }
                        }
                    }
                }
                else if (tToken.Type == TextTokenType.Emoji)
                {
                    // Each emoji is a square with side equal to M's height, placed where M would
                    // sit. For M with minY -2 and maxY 14, the side is 16, the top is yPos + 14
                    // and the bottom is yPos - 2.
                    EmojiTextMeshToken emojiToken = (EmojiTextMeshToken)tToken;
                    float lineHeight = Mathf.Abs(lineHeightInfo.minY - lineHeightInfo.maxY);
                    float left = lineHeightInfo.minX;
                    float top = lineHeightInfo.maxY;

                    float emojiXPos = xPos + left;
                    float emojiXWidth = emojiXPos + lineHeight;
                    float emojiYPos = yPos + top - lineHeight;
                    float emojiYHeight = emojiYPos + lineHeight;

                    //Track the width of our "rendered line"
                    lineInfo.LineWidth = emojiXWidth;

                    // The first emoji of a line records where its vertex range starts; the end
                    // index is moved forward after each emoji.
                    if (lineInfo.EmojiStartVertexIndex == -1)
                    {
                        lineInfo.EmojiStartVertexIndex = emojiVertices.Count;
                    }

                    AddVerticesToList(emojiVertices, emojiXPos, emojiXWidth, emojiYPos, emojiYHeight, !firstQuad);

                    lineInfo.EmojiEndVertexIndex = emojiVertices.Count;

                    if (!firstQuad)
                    {
                        firstQuad = true;
                    }

                    // UVs run from the token's atlas coordinate across one emoji cell, ordered
                    // bottom-left, bottom-right, top-right, top-left to match the vertex order.
                    emojiUVs.Add(new Vector2(emojiToken.TexCoords.x, emojiToken.TexCoords.y));
                    emojiUVs.Add(new Vector2((emojiToken.TexCoords.x + emojiSize.x), emojiToken.TexCoords.y));
                    emojiUVs.Add(new Vector2((emojiToken.TexCoords.x + emojiSize.x), emojiToken.TexCoords.y + emojiSize.y));
                    emojiUVs.Add(new Vector2(emojiToken.TexCoords.x, emojiToken.TexCoords.y + emojiSize.y));

                    AddIndicesToList(currentTriangle, emojiTriangles);

                    // The pen moves by the emoji side; emojis use a square cell and have no
                    // advance of their own.
                    xPos += lineHeight;
                    currentTriangle += 4;
                    lineInfo.LineWidth = xPos;
                }
                else if (tToken.Type == TextTokenType.Regular)
                {
                    string text = tToken.TextValue;

                    for (int i = 0; i < text.Length; i++)
                    {
                        char c = text[i];

                        //Request current character from font
                        if (pFont.HasCharacter(c))
                        {

                            // Requests the whole token's text for each character the font has, so
                            // its glyphs are in the atlas before GetCharacterInfo below reads
                            // them.
                            if (pFont.dynamic)
                            {
                                //Request current character from font
                                pFont.RequestCharactersInTexture(text, size, currentStyle);
                            }
                            else
                            {
                                //Request current character from font
                                pFont.RequestCharactersInTexture(text);
                            }
                        }

                        // A newline moves the pen to x = 0 and one line down (size 20 with spacing
                        // 1.5 moves 30 down), closes the current line record and starts a new one;
                        // a line is closed even if it is empty.
                        if (c == '\n')
                        {
                            xPos = 0;
                            yPos -= size*_lineSpacing;

                            renderedLinesData.Add(lineInfo);
                            lineInfo = new RenderedLineInfo();
                            ResetLineInfo(ref lineInfo);
                            continue;
                        }

                        // A tab only moves the pen; it adds no quad.
                        if (c == '\t')
                        {
                            xPos += spaceCharInfo.advance*_tabSize;
                            lineInfo.LineWidth = xPos;
                            continue;
                        }

                        // In dynamic fonts the lookup tries the current style first and then the
                        // base style. If both fail, the character is logged when verbose logging
                        // is on and a quad is still built from whatever info the call returned.
                        CharacterInfo info;
                        if (pFont.dynamic)
                        {
                            if (!pFont.GetCharacterInfo(c, out info, size, currentStyle))
                            {
                                if (_fontStyle != currentStyle)
                                {
                                    if (!pFont.GetCharacterInfo(c, out info, size, _fontStyle))
                                    {
                                        if (_verboseLogging)
                                        {
                                            Debug.Log("Character:" + c + ", could not be found in font:" + CurrentFont.name + ", with style:" + currentStyle);
                                        }
                                    }
                                }
                                else
                                {
                                    if (_verboseLogging)
                                    {
                                        Debug.Log("Character:" + c + ", could not be found in font:" + CurrentFont.name + ", with style:" + currentStyle);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!pFont.GetCharacterInfo(c, out info))
                            {
                                if (_verboseLogging)
                                {
                                    Debug.Log("Character:" + c + ", could not be found in font:" + CurrentFont.name);
                                }
                            }
                        }

                        // minY - maxY is negative, so quadYPos works out to yPos + minY (bottom)
                        // and quadYHeight to yPos + maxY (top). With yPos 0, minY -3 and maxY 12,
                        // the quad spans -3 to 12.
                        float quadWidth = info.maxX - info.minX;
                        float quadHeight = info.minY - info.maxY;
                        float quadClippingOffset = info.minX;
                        float quadBaseline = info.maxY;

                        float quadXPos = xPos + quadClippingOffset;
                        float quadXWidth = quadXPos + quadWidth;
                        float quadYPos = yPos + quadBaseline + quadHeight;
                        float quadYHeight = quadYPos - quadHeight;

                        if (lineInfo.TextStartVertexIndex == -1)
                        {
                            lineInfo.TextStartVertexIndex = textVertices.Count;
                        }

                        AddVerticesToList(textVertices, quadXPos, quadXWidth, quadYPos, quadYHeight, !firstQuad);

                        lineInfo.TextEndVertexIndex = textVertices.Count;

                        if (!firstQuad)
                        {
                            firstQuad = true;
                        }

                        // One color per vertex, so color tags take effect per glyph.
                        fontColors.Add(currentColor);
                        fontColors.Add(currentColor);
                        fontColors.Add(currentColor);
                        fontColors.Add(currentColor);


                        // UV order matches the vertex order written by AddVerticesToList.
                        uvs.Add(info.uvBottomLeft);
                        uvs.Add(info.uvBottomRight);
                        uvs.Add(info.uvTopRight);
                        uvs.Add(info.uvTopLeft);

                        AddIndicesToList(currentVertex, triangles);

                        xPos += info.advance;
                        currentVertex += 4; //Next four vertices will be next quad
                        lineInfo.LineWidth = xPos;

                    }
                }
            }

            //Don't add empty lines
            if (lineInfo.LineWidth != -1)
            {
                // The last line is kept only if something moved its width off the -1 sentinel.
                // Lines closed by a newline were already added, whether empty or not.
                renderedLinesData.Add(lineInfo);
            }

            //We are done loading all the tokens, we can calculate alignment info at this point now
            renderedLinesData.Sort((a, b) => b.LineWidth.CompareTo(a.LineWidth));

            // Alignment and anchoring run only when the bounds have a size; a build with no
            // geometry skips straight to the upload.
            if (_bounds.size != Vector3.zero)
            { 
                // The inverse of a uniform scale matrix has m00 equal to 1 / _fontScale: a scale
                // of 0.5 gives 2. World-space widths are multiplied by it to bring them into
                // unscaled vertex units.
                float invertedScale = 1f;
                if(_fontScale != 1)
                {
                    Matrix4x4 mtrx = Matrix4x4.Scale(new Vector3(_fontScale, _fontScale, _fontScale));
                    Matrix4x4 invertedMatrx = mtrx.inverse;

                    invertedScale = invertedMatrx.m00;
                }

                CalculateAligmentAndReposition(ref renderedLinesData, textVertices, emojiVertices, invertedScale);
                CalculateAnchorAndReposition(textVertices, emojiVertices, invertedScale);
            }

            // Text gets per-vertex colors; emojis pass null colors because their look comes from
            // the atlas.
            Renderer.UpdateMeshDataForText(textVertices, triangles, uvs, fontColors);
            Renderer.SetFontMaterial(pFont.material);

            Renderer.UpdateMeshDataForEmoji(emojiVertices, emojiTriangles, emojiUVs, null);
            Renderer.SetEmojiMaterial(EmojiMaterial);

            Renderer.Scale = _uniformFontScale;

            // Brings the stored bounds into line with the scale applied to the renderer, so later
            // wrap-height and anchor calculations see the scaled size.
            _bounds.center *= _fontScale;
            _bounds.size *= _fontScale;
        }

        /// <summary>
        /// -1 marks "unset": LineWidth -1 means nothing was placed on the line, and an index of -1
        /// means it has no quads of that kind.
        /// </summary>
        private void ResetLineInfo(ref RenderedLineInfo pLineInfo)
        {
            pLineInfo.LineWidth = -1;
            pLineInfo.EmojiStartVertexIndex = -1;
            pLineInfo.EmojiEndVertexIndex = -1;
            pLineInfo.TextStartVertexIndex = -1;
            pLineInfo.TextEndVertexIndex = -1;
        }

        /// <summary>
        /// Sets the font size so that glyphs map to screen pixels. pixelRatio is 100 / (screen
        /// height / 2), rounded to three decimals: height 1080 gives 0.185, and a default size of
        /// 16 becomes round(16 / 0.185) = 86. The scale then becomes 0.0185 times the orthographic
        /// size.
        /// </summary>
        public void MakePixelPerfect(float pScale = 1f)
        {
            //Logic here is taken from http://forum.unity3d.com/threads/pixel-perfect-guis.65162/#post-482627

            int desiredFontSize = DefaultFontSize;

            int currentScreenHeight = Screen.height; //In portrait, this will still be the height of the 16:9 aspect ratio.

            // 100 units per half screen height is the reference the ratio is measured against.
            float pixelRatio = 100f/(currentScreenHeight/2f);
            pixelRatio = Mathf.Round(pixelRatio * 1000) / 1000; //Round to nearest thousandth

            int calculatedFontSize = Mathf.RoundToInt(desiredFontSize * pScale / pixelRatio);
            _fontSize = calculatedFontSize;
            // This reads orthographicSize from GetMainCamera, which returns null when no
            // orthographic camera is found; the scale is then left as it is.
            Camera mainCamera = GetMainCamera();
            if (mainCamera != null)
            {
                _fontScale = pixelRatio / 10f * mainCamera.orthographicSize;
            }
        }

        /// <summary>
        /// Prefers Camera.main when it is orthographic, otherwise the first orthographic camera in
        /// Camera.allCameras. If none is orthographic, the result is whatever Camera.main returned,
        /// which can be a perspective camera or null.
        /// </summary>
        private Camera GetMainCamera()
        {
            //Get either the main camera, or any active camera in the scene which is Orthographic
            Camera camera = Camera.main; //Use Camera.main here so we respect fallback to Camera.current

            if (camera == null || camera.orthographic == false)
            {
                for (int i = 0, camerasCount = Camera.allCameras.Length; i < camerasCount; i++)
                {
                    Camera sceneCamera = Camera.allCameras[i];
                    if (sceneCamera != null && sceneCamera.orthographic)
                    {
                        camera = sceneCamera;
                        break;
                    }
                }
            }

            return camera;
        }

        //Vertices are at this point unaligned, AND all at Vector3.zero with respect to the transforms position.
        private void CalculateAligmentAndReposition(ref List<RenderedLineInfo> pLineInformation, List<Vector3> pFontVertices, List<Vector3> pEmojiVertices, float pInvertedScale)
        {//As we are reading the vertices at this point, we need to adjust this calculation to the inverted scale if the x or y axis
            //As we know we are going to be UNIFORMALLY SCALING, we can simply inverse the value back to it's original

            WrapType calculatedWrap = _wrapType;

            // Canvas text never uses the wrap path here; its horizontal alignment is taken from
            // the anchor column instead, so a MiddleRight anchor forces right alignment.
            if (_rendererType == DynamicFontRendererType.CanvasRenderer)
            {
                calculatedWrap = WrapType.NONE;
                if (_anchor == TextAnchor.LowerLeft ||
                    _anchor == TextAnchor.MiddleLeft ||
                    _anchor == TextAnchor.UpperLeft)
                {
                    _alignment = TextAlignment.Left;
                }

                if (_anchor == TextAnchor.LowerCenter ||
                    _anchor == TextAnchor.MiddleCenter ||
                    _anchor == TextAnchor.UpperCenter)
                {
                    _alignment = TextAlignment.Center;
                }

                if (_anchor == TextAnchor.LowerRight ||
                    _anchor == TextAnchor.MiddleRight ||
                    _anchor == TextAnchor.UpperRight)
                {
                    _alignment = TextAlignment.Right;
                }
            }

            // A single unwrapped line is already in place, since anchoring alone positions it.
            if (calculatedWrap == WrapType.NONE && pLineInformation.Count <= 1)
            {
                return;
            }

            // Unwrapped lines already start at x = 0, which is left alignment.
            if (calculatedWrap == WrapType.NONE && _alignment == TextAlignment.Left)
            {
                return;
            }


            RenderedLineInfo longestLine;
            int startIndex = 0;

            // When wrapping, the reference width is the wrap width converted to unscaled units,
            // and every line is shifted, including the longest one.
            if (calculatedWrap != WrapType.NONE)
            {
                longestLine = new RenderedLineInfo();
                float wrapWidth = WrapSize.x;
                if (_rendererType == DynamicFontRendererType.CanvasRenderer)
                {
                    wrapWidth *= 10;
                }

                longestLine.LineWidth = (wrapWidth) * pInvertedScale;
            }
            else
            {
                // Lines were sorted longest first, so entry 0 is the reference; it gets no shift
                // and the loop starts at 1.
                longestLine = pLineInformation[0];
                startIndex = 1;
            }

            for (int i = startIndex; i < pLineInformation.Count; i++)
            {
                Vector3 screenSpacePosition = transform.position;

                RenderedLineInfo lineInfo = pLineInformation[i];

                float allignmentOffset = 0f;
                // Without wrapping, centering moves a line by half the difference from the
                // longest: 100 against 60 shifts by 20. With wrapping, the offset is the world x
                // distance from the transform to the wrap centre, converted to unscaled units,
                // minus half the line width.
                if (_alignment == TextAlignment.Center)
                {
                    if (calculatedWrap == WrapType.NONE)
                    {
                        allignmentOffset = (longestLine.LineWidth - lineInfo.LineWidth)*0.5f;
                    }
                    else
                    {
                        allignmentOffset = (WrapSizeCenter - screenSpacePosition).x;
                        if (_rendererType == DynamicFontRendererType.CanvasRenderer)
                        {
                            allignmentOffset *= 10;
                        }

                        allignmentOffset *= pInvertedScale;

                        allignmentOffset -= lineInfo.LineWidth*0.5f;
                    }
                }
                else if (_alignment == TextAlignment.Right)
                {
                    // Without wrapping, a line moves by the full difference from the longest line:
                    // 100 against 60 shifts by 40. With wrapping, each line's right end is placed
                    // at the right edge of the wrap box.
                    if (calculatedWrap == WrapType.NONE)
                    {
                        allignmentOffset = longestLine.LineWidth - lineInfo.LineWidth;
                    }
                    else
                    {
                        Vector3 topRightScreenSpace = WrapSizeCenter + WrapSize*0.5f;
                        allignmentOffset = (topRightScreenSpace - screenSpacePosition).x;
                        if (_rendererType == DynamicFontRendererType.CanvasRenderer)
                        {
                            allignmentOffset *= 10;
                        }
                        allignmentOffset *= pInvertedScale;
                        allignmentOffset -= lineInfo.LineWidth;
                    }
                }
                else if (_alignment == TextAlignment.Left)
                {
                    // Only reached with wrapping on; the line starts at the wrap box's left edge
                    // measured from the transform.
                    Vector3 bottomLeftScreenSpace = WrapSizeCenter - WrapSize*0.5f;
                    allignmentOffset = (bottomLeftScreenSpace - screenSpacePosition).x;
                    if (_rendererType == DynamicFontRendererType.CanvasRenderer)
                    {
                        allignmentOffset *= 10;
                    }

                    allignmentOffset *= pInvertedScale;
                }

                // Line widths were summed in raw font units, while vertices were already
                // multiplied by _textMeshScale, so the offset gets the same factor.
                allignmentOffset *= _textMeshScale;

                //Reposition Emoji Vertices
                if (lineInfo.EmojiStartVertexIndex != -1)
                {
                    // Only this line's stored vertex range moves, so sorting the line records did
                    // not disturb which vertices belong to which line.
                    for (int j = lineInfo.EmojiStartVertexIndex; j < lineInfo.EmojiEndVertexIndex; j++)
                    {
                        Vector3 vert = pEmojiVertices[j];
                        vert.x += allignmentOffset;
                        pEmojiVertices[j] = vert;
                    }
                }

                //Reposition Text Vertices
                if (lineInfo.TextStartVertexIndex != -1)
                {
                    for (int j = lineInfo.TextStartVertexIndex; j < lineInfo.TextEndVertexIndex; j++)
                    {
                        Vector3 vert = pFontVertices[j];
                        vert.x += allignmentOffset;
                        pFontVertices[j] = vert;
                    }
                }
            }
        }

        /// <summary>
        /// Computes one offset, subtracts it from every text and emoji vertex, and then rebuilds
        /// _bounds from the moved vertices; offset stays zero throughout, so targetOffset is the
        /// whole shift.
        /// </summary>
        private void CalculateAnchorAndReposition(List<Vector3> pFontVertices, List<Vector3> pEmojiVertices, float pInvertedScale)
        {
            Vector3 offset = Vector3.zero;
            Vector3 targetOffset = Vector3.zero;

            // In canvas mode the point of the text bounds named by the anchor is matched to the
            // same point of the rect, whose half-size is converted to unscaled units, so that
            // point of the text lands on that point of the rect. MiddleCenter simply centres the
            // text on the origin.
            if (_rendererType == DynamicFontRendererType.CanvasRenderer)
            {
                //Use the pre-calculated bounds of the text to layout the anchor
                Bounds textBounds = _bounds;
                RectTransform rTransform = GetComponent<RectTransform>();
                Rect rTransRect = rTransform.rect;
                Vector2 transformExtends = rTransRect.size * 0.5f;
                transformExtends *= pInvertedScale; //transform space, adjust size down

                switch (_anchor)
                {
                    case TextAnchor.UpperLeft:
                        Vector3 upperLeftTargetPoint = textBounds.center + new Vector3(-textBounds.extents.x, textBounds.extents.y) - offset;
                        Vector3 upperLeftTransformTargetPoint = -Vector2.right*transformExtends.x + Vector2.up*transformExtends.y;
                        targetOffset = upperLeftTargetPoint - upperLeftTransformTargetPoint;
                        break;
                    case TextAnchor.UpperRight:
                        Vector3 upperRightTargetPoint = textBounds.center + new Vector3(textBounds.extents.x, textBounds.extents.y) - offset;
                        Vector3 upperRightTransformTargetPoint = Vector2.right * transformExtends.x + Vector2.up * transformExtends.y;
                        targetOffset = upperRightTargetPoint - upperRightTransformTargetPoint;
                        break;
                    case TextAnchor.UpperCenter:
                        Vector3 upperCenterTargetPoint = textBounds.center + new Vector3(0, textBounds.extents.y) - offset;
                        Vector3 upperCenterTransformTargetPoint = Vector2.up * transformExtends.y;
                        targetOffset = upperCenterTargetPoint - upperCenterTransformTargetPoint;
                        break;
                    case TextAnchor.MiddleLeft:
                        Vector3 middleLeftTargetPoint = textBounds.center + new Vector3(-textBounds.extents.x, 0) - offset;
                        Vector3 middleLeftTransformTargetPoint = -Vector2.right * transformExtends.x + Vector2.zero;
                        targetOffset = middleLeftTargetPoint - middleLeftTransformTargetPoint;
                        break;
                    case TextAnchor.MiddleRight:
                        Vector3 middleRightTargetPoint = textBounds.center + new Vector3(textBounds.extents.x, 0) - offset;
                        Vector3 middleRightTransformTargetPoint = Vector2.right * transformExtends.x + Vector2.zero;
                        targetOffset = middleRightTargetPoint - middleRightTransformTargetPoint;
                        break;
                    case TextAnchor.MiddleCenter:
                        Vector3 middleCenterTargetPoint = textBounds.center - offset;
                        targetOffset = middleCenterTargetPoint;
                        break;
                    case TextAnchor.LowerLeft:
                        Vector3 lowerLeftTargetPoint = textBounds.center + new Vector3(-textBounds.extents.x, -textBounds.extents.y) - offset;
                        Vector3 lowerLeftTransformTargetPoint = -Vector2.right * transformExtends.x + -Vector2.up * transformExtends.y;
                        targetOffset = lowerLeftTargetPoint - lowerLeftTransformTargetPoint;
                        break;
                    case TextAnchor.LowerRight:
                        Vector3 lowerRightTargetPoint = textBounds.center + new Vector3(textBounds.extents.x, -textBounds.extents.y) - offset;
                        Vector3 lowerRightTransformTargetPoint = Vector2.right * transformExtends.x + -Vector2.up * transformExtends.y;
                        targetOffset = lowerRightTargetPoint - lowerRightTransformTargetPoint;
                        break;
                    case TextAnchor.LowerCenter:
                        Vector3 lowerCenterTargetPoint = textBounds.center + new Vector3(0, -textBounds.extents.y) - offset;
                        Vector3 lowerCenterTransformTargetPoint = -Vector2.up * transformExtends.y;
                        targetOffset = lowerCenterTargetPoint - lowerCenterTransformTargetPoint;
                        break;
                    default:
                        targetOffset = textBounds.center - offset;
                        break;
                }
            }
            else
            {
                // Without wrapping, the point of the text bounds named by the anchor moves to the
                // origin. For UpperLeft with centre (50, -5) and extents (50, 10), the target is
                // (0, 5), and subtracting it brings the top-left corner to (0, 0).
                if (_wrapType == WrapType.NONE)
                {
                    //Use the pre-calculated bounds of the text to layout the anchor
                    Bounds textBounds = _bounds;
                    switch (_anchor)
                    {
                        case TextAnchor.UpperLeft:
                            Vector3 upperLeftTargetPoint = textBounds.center;
                            upperLeftTargetPoint.x -= textBounds.extents.x;
                            upperLeftTargetPoint.y += textBounds.extents.y;
                            targetOffset = upperLeftTargetPoint - offset;
                            break;
                        case TextAnchor.UpperCenter:
                            Vector3 upperCenterTargetPoint = textBounds.center;
                            upperCenterTargetPoint.y += textBounds.extents.y;
                            targetOffset = upperCenterTargetPoint - offset;
                            break;
                        case TextAnchor.UpperRight:
                            Vector3 upperRightTargetPoint = textBounds.center;
                            upperRightTargetPoint.x += textBounds.extents.x;
                            upperRightTargetPoint.y += textBounds.extents.y;
                            targetOffset = upperRightTargetPoint - offset;
                            break;
                        case TextAnchor.LowerLeft:
                            Vector3 lowerLeftTargetPoint = textBounds.center;
                            lowerLeftTargetPoint.x -= textBounds.extents.x;
                            lowerLeftTargetPoint.y -= textBounds.extents.y;

                            targetOffset = lowerLeftTargetPoint - offset;
                            break;
                        case TextAnchor.LowerCenter:
                            Vector3 lowerCenterTargetPoint = textBounds.center;
                            lowerCenterTargetPoint.y -= textBounds.extents.y;
                            targetOffset = lowerCenterTargetPoint - offset;
                            break;
                        case TextAnchor.LowerRight:
                            Vector3 lowerRightTargetPoint = textBounds.center;
                            lowerRightTargetPoint.x += textBounds.extents.x;
                            lowerRightTargetPoint.y -= textBounds.extents.y;
                            targetOffset = lowerRightTargetPoint - offset;
                            break;
                        case TextAnchor.MiddleLeft:
                            Vector3 middleLeftTargetPoint = textBounds.center;
                            middleLeftTargetPoint.x -= textBounds.extents.x;
                            targetOffset = middleLeftTargetPoint - offset;
                            break;
                        case TextAnchor.MiddleRight:
                            Vector3 middleRightTargetPoint = textBounds.center;
                            middleRightTargetPoint.x += textBounds.extents.x;
                            targetOffset = middleRightTargetPoint - offset;
                            break;
                        case TextAnchor.MiddleCenter:
                            Vector3 middleCenterTargetPoint = textBounds.center;
                            targetOffset = middleCenterTargetPoint - offset;
                            break;
                        default:
                            Vector3 defaultCenterTargetPoint = textBounds.center;
                            targetOffset = defaultCenterTargetPoint;
                            break;
                    }
                }
                else
                { //Centered, since left-right is not possible right index
                    // With wrapping, only a vertical shift is made, since alignment already placed
                    // each line horizontally. The scaled text bounds are moved into world space
                    // and their top is matched to the top of the wrap box.
                    Vector3 rawWrapSize = _bounds.size;

                    // The wrap height is updated first so that WrapSizeCenter and WrapSize below
                    // use the current text height.
                    _wrapSize.y = rawWrapSize.y*_fontScale;
                    //Apply any additional scaling
                    Bounds combinedBounds = _bounds;
                    combinedBounds.center *= _fontScale;
                    combinedBounds.size *= _fontScale;

                    //Re-offset with current world position
                    combinedBounds.center += transform.position;

                    //calculate the point of the target
                    Vector3 maxPoint = combinedBounds.max;
                    Vector3 topRightScreenSpace = WrapSizeCenter + WrapSize*0.5f;

                    targetOffset = maxPoint - topRightScreenSpace;
                    targetOffset.z = 0;
                    // Zeroing x and z keeps the horizontal alignment and the depth untouched.
                    targetOffset.x = 0;

                    //*DO NOT* use Y scaling. It's normalised with respect to the X-axis scale
                    targetOffset.y *= pInvertedScale;
                }
            }

            // Start at the extreme float values so the first vertex sets both min and max.
            Vector3 minVertex = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 maxVertex = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            for (int i = 0; i < pFontVertices.Count; i++)
            {
                pFontVertices[i] = pFontVertices[i] - targetOffset;
                minVertex = Vector3.Min(minVertex, pFontVertices[i]);
                maxVertex = Vector3.Max(maxVertex, pFontVertices[i]);
            }

            for (int i = 0; i < pEmojiVertices.Count; i++)
            {
                pEmojiVertices[i] = pEmojiVertices[i] - targetOffset;
                minVertex = Vector3.Min(minVertex, pEmojiVertices[i]);
                maxVertex = Vector3.Max(maxVertex, pEmojiVertices[i]);
            }

            // With no vertices, the bounds collapse to a zero-sized box at the transform's world
            // position.
            if (pFontVertices.Count > 0 || pEmojiVertices.Count > 0)
            {
                _bounds.SetMinMax(minVertex, maxVertex);

                if (_rendererType != DynamicFontRendererType.CanvasRenderer)
                {
                    // Keeps the mesh wrap box exactly as tall as the text after each build.
                    _wrapSize.y = _bounds.size.y*_fontScale;                    
                }
            }
            else
            {
                _bounds.center = transform.position;
                _bounds.size = Vector3.zero;
            }
        }

        /// <summary>
        /// Splits on existing newlines, wraps each piece to WrapSize.x with WrapLine, and joins
        /// them again with newlines. Trim removes the final newline along with any surrounding
        /// whitespace; an empty input is returned unchanged.
        /// </summary>
        private string WordWrapText(string pTextToWrap)
        {
            //Split each line and wrap individually
            string wrappedText = string.Empty;

            if (string.IsNullOrEmpty(pTextToWrap))
            {
                return pTextToWrap;
            }

            string[] preWrappedLines = pTextToWrap.Split('\n');
            StringBuilder stringBuffer = new StringBuilder();

            for (int index = 0; index < preWrappedLines.Length; index++)
            {
                string rawLine = preWrappedLines[index];

                WrapLine(rawLine, stringBuffer, WrapSize.x);
                stringBuffer.Append('\n');
            }

            wrappedText = stringBuffer.ToString();

            return wrappedText.Trim();
        }

        /// <summary>
        /// Keeps whole words while the running width, each word measured with one trailing space,
        /// stays within the cut width, and stops at the first word that does not fit. Widths 3, 4
        /// and 5 against a cut of 8 keep the first two words (7) and drop the third (12).
        /// </summary>
        private void WordCutLine(string pLine, StringBuilder pResult, float pCutWidth)
        {
            if (string.IsNullOrEmpty(pLine))
            {
                return;
            }

            string cleanedLine = pLine.Replace("\n", " ");
            // Splitting on space or tab means that consecutive separators produce empty words,
            // each of which still adds a space's width.
            string[] words = cleanedLine.Split(new char[] { ' ', '\t' });
            float currentLineWidth = 0f;

            for (int i = 0; i < words.Length; i++)
            {
                currentLineWidth += GetTextWidth(words[i] + ' ');
                if (currentLineWidth <= pCutWidth)
                {
                    pResult.Append(words[i]);
                    pResult.Append(" ");
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Truncates the line at the first character or emoji whose addition brings the running
        /// width to or past the cut width. Newlines become spaces, rich-text tokens are measured as
        /// zero and are left out of the output, and missing glyphs are measured with M's metrics.
        /// </summary>
        private void CharacterCutLine(string pLine, StringBuilder pResult, float pCutWidth)
        {
            if (string.IsNullOrEmpty(pLine))
            {
                return;
            }

            if (CurrentFont == null)
            {
                return;
            }

            string cleanedLine = pLine.Replace("\n", " ");

            // Bidi is not applied here, so the cut follows logical character order.
            IList<ITextMeshToken> tokens = _dynamicFontMeshData.CalculateTextMeshTokens(cleanedLine, _richText, false);

            CharacterInfo emojiSizeCharInfo;
            CharacterInfo spaceCharInfo;
            if (CurrentFont.dynamic)
            {
                CurrentFont.RequestCharactersInTexture(cleanedLine + "M ", _fontSize, _fontStyle);
                CurrentFont.GetCharacterInfo('M', out emojiSizeCharInfo, _fontSize, _fontStyle);
                CurrentFont.GetCharacterInfo(' ', out spaceCharInfo, _fontSize, _fontStyle);
            }
            else
            {
                CurrentFont.RequestCharactersInTexture(cleanedLine + "M ");
                CurrentFont.GetCharacterInfo('M', out emojiSizeCharInfo);
                CurrentFont.GetCharacterInfo(' ', out spaceCharInfo);
            }

            int spaceAdvance = spaceCharInfo.advance;

            float tabAdvance = spaceAdvance*_tabSize;
            float currentLineWidth = 0f;

            for (int index = 0; index < tokens.Count; index++)
            {
                ITextMeshToken tToken = tokens[index];

                if (tToken.Type == TextTokenType.Emoji)
                {
                    // An emoji counts as M's height times the font scale and is left out once the
                    // total reaches the cut width.
                    currentLineWidth += Mathf.Abs(emojiSizeCharInfo.minY - emojiSizeCharInfo.maxY)*_fontScale; // Emoji width
                    if (currentLineWidth >= pCutWidth)
                    {
                        break;
                    }
                    pResult.Append(((EmojiTextMeshToken)tToken).TextValue);
                    continue;
                }

                if (tToken.Type == TextTokenType.Regular)
                {
                    for (int i = 0; i < tToken.TextValue.Length; i++)
                    {
                        char curChar = tToken.TextValue[i];
                        CharacterInfo info;

                        if (CurrentFont.dynamic)
                        {
                            if (!CurrentFont.GetCharacterInfo(curChar, out info, _fontSize, _fontStyle))
                            {
                                info = emojiSizeCharInfo;
                            }
                        }
                        else if (!CurrentFont.GetCharacterInfo(curChar, out info))
                        {
                            info = emojiSizeCharInfo;
                        }

                        // Advance is used as the width, and tabs take the space advance times the
                        // tab size, the same as the pen movement in BuildMesh.
                        float quadWidth = info.advance;

                        if (curChar == '\t')
                        {
                            quadWidth = tabAdvance;
                        }

                        currentLineWidth += quadWidth*_fontScale;

                        // A high surrogate never triggers the break itself; the width test is made
                        // again on the following character.
                        bool inNonTerminatedSurrogateSequence = char.IsHighSurrogate(curChar);
                        if ((currentLineWidth >= pCutWidth) && (!inNonTerminatedSurrogateSequence))
                        {
                            break;
                        }

                        pResult.Append(curChar);
                    }
                }
            }
        }

        /// <summary>
        /// Greedy wrap: each word after the first on a line costs its width plus one space. A word
        /// that does not fit starts a new line, even if it alone is wider than the line. Width 10,
        /// space 1 and words of 4, 4, 4 give "w w" (9 used) and then the third word on a new line.
        /// </summary>
        private void WrapLine(string pLine, StringBuilder pResult, float pWrapWidth)
        {
            if (string.IsNullOrEmpty(pLine))
            {
                return;
            }

            float lineSizeAvailable = pWrapWidth;

            string[] words = pLine.Split(new char[] { ' ', '\t' });
            float spaceWidth = GetTextWidth(" ");
            bool onFirstWord = true;

            foreach (var w in words)
            {
                float wordWidth = GetTextWidth(w);
                float wordPlusSpaceWidth = wordWidth;
                
                if (!onFirstWord)
                {
                    wordPlusSpaceWidth += spaceWidth;
                }

                //Is word too long?
                if (wordPlusSpaceWidth > lineSizeAvailable)
                {
                    pResult.Append('\n');
                    onFirstWord = true;
                    lineSizeAvailable = pWrapWidth;
                    wordPlusSpaceWidth = wordWidth;
                }

                //If we are not on the first word, then prepend a space
                if (!onFirstWord)
                {
                    pResult.Append(" ");
                }

                pResult.Append(w);
                lineSizeAvailable -= (wordPlusSpaceWidth);
                onFirstWord = false;
            }
        }

        /// <summary>
        /// Calculates the wrap size center point.
        /// </summary>
        /// <returns>A Vector3 representing the world point of the center of this field.</returns>
        public Vector3 CalculateWrapSizeCenterPoint(Vector3 pScale)
        {
            // Treats the transform position as the anchor point of the wrap box, finds the box's
            // bottom-left corner, and adds half the size. For UpperLeft with size (4, 2) at the
            // origin, bottom-left is (0, -2) and the centre is (2, -1); MiddleCenter returns the
            // transform position.
            Vector3 rtn = new Vector3();
            Vector3 bottomLeftPoint;
            Vector3 transPos = transform.position;

            // Reads the WrapSize property, which in canvas mode is the rect's world box instead of
            // _wrapSize.
            Vector3 wrapSize = WrapSize;

            wrapSize.x *= pScale.x;
            wrapSize.y *= pScale.y;
            wrapSize.z *= pScale.z;
            
            switch (Anchor)
            {
                case TextAnchor.LowerCenter:
                    // The lower-left corner of the wrap box for the given anchor. Half the size is
                    // added afterwards to reach the centre.
                    bottomLeftPoint = new Vector3(transPos.x - wrapSize.x * 0.5f, transPos.y);
                    break;
                case TextAnchor.LowerLeft:
                    bottomLeftPoint = transPos;
                    break;
                case TextAnchor.LowerRight:
                    bottomLeftPoint = new Vector3(transPos.x - wrapSize.x, transPos.y);
                    break;
                case TextAnchor.UpperCenter:
                    bottomLeftPoint = new Vector3(transPos.x - wrapSize.x * 0.5f, transPos.y - wrapSize.y);
                    break;
                case TextAnchor.UpperLeft:
                    bottomLeftPoint = new Vector3(transPos.x, transPos.y - wrapSize.y);
                    break;
                case TextAnchor.UpperRight:
                    bottomLeftPoint = new Vector3(transPos.x -wrapSize.x, transPos.y - wrapSize.y);
                    break;
                case TextAnchor.MiddleCenter:
                    bottomLeftPoint = new Vector3(transPos.x - wrapSize.x*0.5f, transPos.y - wrapSize.y*0.5f);
                    break;
                case TextAnchor.MiddleLeft:
                    bottomLeftPoint = new Vector3(transPos.x, transPos.y - wrapSize.y*0.5f);
                    break;
                case TextAnchor.MiddleRight:
                    bottomLeftPoint = new Vector3(transPos.x - wrapSize.x, transPos.y - wrapSize.y*0.5f);
                    break;
                default:
                    bottomLeftPoint = transPos;
                    break;
            }

            // The bottom left point is at the ends of the rectangular box generated by the wrap size
            // all we then have to do is add half the size of the wrap size to obtain the center point
            rtn.x = bottomLeftPoint.x + wrapSize.x*0.5f;
            rtn.y = bottomLeftPoint.y + wrapSize.y*0.5f;
            // Depth always comes from the transform, whatever the scaled wrap depth is.
            rtn.z = transform.position.z;

            return rtn;
        }



        /// <summary>
        /// M is the reference glyph: its height sets emoji size, and its info stands in for missing
        /// characters when measuring.
        /// </summary>
        private const char LOAD_TEXTURE_CHARS = 'M';

        /// <summary>
        /// Returns the horizontal width of the pWordToMeasure
        /// </summary>
        /// <param name="pWordToMeasure">Word to measure.</param>
        /// <returns>Horizontal width.</returns>
        private float GetTextWidth(string pWordToMeasure)
        {
            // Sums advances in raw font units: tabs count as space advance times the tab size,
            // emojis as M's height, and missing glyphs as M's advance. The total is multiplied by
            // _textMeshScale and _fontScale, so advances 10, 12 and 10 at scale 1 and font scale
            // 0.5 give 16. Rich-text tags count as zero.
            if (CurrentFont == null || string.IsNullOrEmpty(pWordToMeasure))
            {
                return 0;
            }

            IList<ITextMeshToken> tokens = _dynamicFontMeshData.CalculateTextMeshTokens(pWordToMeasure, _richText, false);

            // Loads the measured characters plus M and space into the atlas so the
            // GetCharacterInfo calls below return their metrics.
            CurrentFont.RequestCharactersInTexture(pWordToMeasure + LOAD_TEXTURE_CHARS + ' ', _fontSize, _fontStyle);

            CharacterInfo emojiSizeCharInfo;
            CharacterInfo spaceCharInfo;
            if (CurrentFont.dynamic)
            {
                CurrentFont.GetCharacterInfo(LOAD_TEXTURE_CHARS, out emojiSizeCharInfo, _fontSize, _fontStyle);
                CurrentFont.GetCharacterInfo(' ', out spaceCharInfo, _fontSize, _fontStyle);
            }
            else
            {
                CurrentFont.GetCharacterInfo(LOAD_TEXTURE_CHARS, out emojiSizeCharInfo); 
                CurrentFont.GetCharacterInfo(' ', out spaceCharInfo);
            }

            int spaceAdvance = spaceCharInfo.advance;

            float tabAdvance = spaceAdvance*_tabSize;
            float totalWidth  = 0f;

            for (int index = 0; index < tokens.Count; index++)
            {
                ITextMeshToken tToken = tokens[index];

                if (tToken.Type == TextTokenType.Emoji)
                {
                    totalWidth += Mathf.Abs(emojiSizeCharInfo.maxY - emojiSizeCharInfo.minY);
                    continue;
                }

                if (tToken.Type == TextTokenType.Regular)
                {

                    for (int i = 0; i < tToken.TextValue.Length; i++)
                    {
                        char curChar = tToken.TextValue[i];
                        CharacterInfo info;

                        if (curChar == '\t')
                        {//Fast-set the physical width
                            totalWidth += tabAdvance;
                            continue;
                        }
                        if (CurrentFont.dynamic)
                        {
                            if (!CurrentFont.GetCharacterInfo(curChar, out info, _fontSize, _fontStyle))
                            {
                                info = emojiSizeCharInfo;
                            }
                        }
                        else if (!CurrentFont.GetCharacterInfo(curChar, out info))
                        {
                            info = emojiSizeCharInfo;
                        }

                        totalWidth += info.advance;
                    }
                }
            }
            totalWidth *= _textMeshScale; //Scale to world space

            return totalWidth*_fontScale;
        }

        /// <summary>
        /// Adds the vertices to list.
        /// </summary>
        /// <param name="pVertices">Buffer of vertices to add to</param>
        /// <param name="pLeft">Left.</param>
        /// <param name="pRight">Right.</param>
        /// <param name="pBottom">Bottom.</param>
        /// <param name="pTop">Top.</param>
        private void AddVerticesToList(List<Vector3> pVertices, float pLeft, float pRight, float pBottom, float pTop, bool isFirstQuad)
        {
            // Corners are multiplied by _textMeshScale here, so every consumer of the vertex lists
            // sees mesh units, not font units.
            Vector3 quadBottomLeft = new Vector3(pLeft, pBottom, 0)*_textMeshScale;
            Vector3 quadBottomRight = new Vector3(pRight, pBottom, 0)*_textMeshScale;
            Vector3 quadTopRight = new Vector3(pRight, pTop, 0)*_textMeshScale;
            Vector3 quadTopLeft = new Vector3(pLeft, pTop, 0)*_textMeshScale;

            pVertices.Add(quadBottomLeft);
            pVertices.Add(quadBottomRight);
            pVertices.Add(quadTopRight);
            pVertices.Add(quadTopLeft);

            //Expand Bound if needed 
            if (isFirstQuad)
            {
                // The first quad of a build replaces the previous bounds instead of being merged
                // into them.
                _bounds = new Bounds(quadBottomLeft, Vector3.zero);
            }
            
            // Adding the bottom-left and top-right corners is enough to cover the whole
            // axis-aligned quad.
            _bounds.Encapsulate(quadBottomLeft);
            _bounds.Encapsulate(quadTopRight);
        }

        /// <summary>
        /// Adds the indices to list.
        /// </summary>
        /// <param name="pCurrentIndex">Current index.</param>
        /// <param name="pIndices">Indices.</param>
        private void AddIndicesToList(int pCurrentIndex, List<int> pIndices)
        {
            // Two triangles per quad, (0, 1, 2) and (0, 2, 3), over the bottom-left, bottom-right,
            // top-right, top-left vertex order.
            pIndices.Add(pCurrentIndex);
            pIndices.Add(pCurrentIndex + 1);
            pIndices.Add(pCurrentIndex + 2);
            pIndices.Add(pCurrentIndex);
            pIndices.Add(pCurrentIndex + 2);
            pIndices.Add(pCurrentIndex + 3);
        }

        /// <summary>
        /// One rendered line: its width in font units, and half-open [start, end) ranges into the
        /// text and emoji vertex lists, with -1 meaning unset. Being a struct, it is passed by ref
        /// to ResetLineInfo and copied into the line list.
        /// </summary>
        private struct RenderedLineInfo
        {
            public float LineWidth;

            public int EmojiStartVertexIndex;
            public int EmojiEndVertexIndex;

            public int TextStartVertexIndex;
            public int TextEndVertexIndex;
        }

    }
}
