/*
 * Base for a pooled shop card that shows an item on its face and its description on its back,
 * flipping between them with a timed rotation around Y. Subclasses fill the fields in InitShopCard
 * and act in Execute. OnCardClickUI flips a back-facing card to its face, or otherwise runs
 * Execute. The flip timer is created in OnPop each time a card leaves the pool. Update feeds that
 * timer and sets the body angle from _flipCurve, and OnTimerTick swaps the face and back objects
 * once the angle reaches _angleForChangeState. BeforeRelease stops the timer and resets the side
 * before the card goes back to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using CynoTorLibrary.BaseScript;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MPoolObject
{
    #region enum

    public enum EFlipState
    {
        Face, Back
    }

    #endregion

    #region UnityLink

    [SerializeField] protected Text _titleText;
    [SerializeField] protected Text _titleDescText;
    [SerializeField] protected CAmountComponent _leftComponent;
    [SerializeField] protected CAmountComponent _rigthComponent;
    [SerializeField] protected Button _infoButton;
    [SerializeField] protected Image _itemIcon;
    [SerializeField] protected Text _levelNeedText;
    [SerializeField] protected Text _countdownText;
    [SerializeField] protected Text _countText;
    [SerializeField] protected Text _infoTitleText;
    [SerializeField] protected Text _infoDescText;
    [SerializeField] protected List<Graphic> _grayItemsList;
    [SerializeField] private List<GameObject> _listOfBackGO = new List<GameObject>();
    [SerializeField] private List<GameObject> _listOfFaceGO = new List<GameObject>();
    [SerializeField] private RectTransform _body;
    [SerializeField] private AnimationCurve _flipCurve;
    #endregion  
    
    #region Variables
    
    /// <summary>
    /// The side the current flip leads to. OnFlipHalf reads it to decide which object lists to
    /// enable.
    /// </summary>
    [SerializeField] private EFlipState _currentFlipState;
    /// <summary>
    /// Cleared when a flip starts and set by OnFlipHalf, so the sides swap only once per flip.
    /// </summary>
    [SerializeField] private bool _fliped = false;

    private BaseTimer _flipTimer;
    [SerializeField] private float _flipSpeed = 0.5f;
    /// <summary>
    /// Y angle in degrees at which the sides swap during a flip.
    /// </summary>
    [SerializeField] private float _angleForChangeState = 85f;

    #endregion

    #region Protected regin

    protected int ItemID;
    protected string Title;
    public bool IsEnable;
    protected CCoast CoastValue;
    protected float ItemTime;
    protected Vector2 Size;
    private bool isFirstSetImageHack = false;

    /// <summary>
    /// The user's balance in the card's currency, read from UserData, or -1 for any other currency.
    /// </summary>
    protected float UserCoast
    {
        get
        {
            switch (CoastValue.Currency)
            {
                case ECurrency.Gold:
                    return SingletonMonoBehaviour<UserData>.Instance.CurrentGold;
                case ECurrency.Oil:
                    return SingletonMonoBehaviour<UserData>.Instance.CurrentBlackOil;
                case ECurrency.Gems:
                    return SingletonMonoBehaviour<UserData>.Instance.Gems;
            }

            return -1;
        }
    }

    /// <summary>
    /// Icon for the card's currency, or null for any other currency.
    /// </summary>
    protected Sprite CurrencySprite
    {
        get
        {
            switch (CoastValue.Currency)
            {
                case ECurrency.Gold:
                    return BaseWindow.Instance.IconGold;
                case ECurrency.Oil:
                    return BaseWindow.Instance.IconOil;
                case ECurrency.Gems:
                    return BaseWindow.Instance.IconGems;
            }

            return null;
        }
    }

    /// <summary>
    /// Wraps the whole texture in a sprite pivoted at its centre. The flag decides whether the
    /// sprite is applied now or one frame later through SetImageSizeHack.
    /// </summary>
    protected void SetIcon(Texture2D obj)
    {
        // костыль
        if (isFirstSetImageHack)
        {
            StartCoroutine(SetImageSizeHack(Sprite.Create(obj, new Rect(0, 0, obj.width, obj.height), new Vector2(.5f, .5f))));
        }
        else
        {
            SetImageSize(Sprite.Create(obj, new Rect(0, 0, obj.width, obj.height), new Vector2(.5f, .5f)));    
        } 
    }

    private void Awake()
    {
        // The icon stays hidden until a texture arrives through SetIcon.
        _itemIcon.gameObject.SetActive(false);
    }

    private IEnumerator SetImageSizeHack(Sprite icon)
    {
        yield return null;
        SetImageSize(icon);
        isFirstSetImageHack = true;
    }

    private void SetImageSize(Sprite icon)
    {
        _itemIcon.gameObject.SetActive(true);
        // The icon rect is sized from Size, so a subclass must set Size before the icon loads.
        _itemIcon.rectTransform.SetSize(Size);
        _itemIcon.sprite = icon;
    }

    /// <summary>
    /// This is protected rather than virtual, so ShopItemSheild hides it with new and calls it as
    /// base.Update. _flipCurve maps the timer's progress to the body's Y angle.
    /// </summary>
    protected void Update()
    {
        if (_flipTimer != null && _flipTimer.IsEnabled)
        {
            _flipTimer.Update(Time.deltaTime);
            _body.localEulerAngles = new Vector3(_body.localEulerAngles.x, _flipCurve.Evaluate(_flipTimer.Procent), _body.localEulerAngles.z);
        }
    }

    public void SetCardGrayscale(bool isGrayscale)
    {
        foreach (var i in _grayItemsList)
        {
            // A null material puts the Graphic back on its default material.
            i.material = isGrayscale ? BaseWindow.Instance.GrayScaleMaterial : null;
        }
    }

    #endregion
    #region Api region
    
    private void OnTimerTick()
    {
        if (!_fliped)
        {
           
            // localEulerAngles.y is always in the range 0 to 360. With the default of 85, the swap
            // happens on the first tick where the curve gives an angle of 85 or more, and a
            // negative curve value such as -85 reads back as 275 and also passes.
            if (_body.localEulerAngles.y >= _angleForChangeState)
            {
                OnFlipHalf();
            }
        }
    }
    
    private void OnFlipTimerDone()
    {
        // When the timer ends, the Y angle returns to 0 so the card faces the viewer.
        _body.localEulerAngles = new Vector3(_body.localEulerAngles.x, 0, _body.localEulerAngles.z);
    }

    /// <summary>
    /// Face enables the face objects and hides the back objects, and Back does the reverse.
    /// </summary>
    private void OnFlipHalf()
    {
        if (_currentFlipState == EFlipState.Back)
        {
            ListOfGOState(_listOfFaceGO, false);
            ListOfGOState(_listOfBackGO, true);
        }
        
        if (_currentFlipState == EFlipState.Face)
        {
            ListOfGOState(_listOfFaceGO, true);
            ListOfGOState(_listOfBackGO, false);
        }

        _fliped = true;
    }
    
    private void FlipCardFace()
    {
        Sounds.UiOnClick();
        _fliped = false;
        _currentFlipState = EFlipState.Face;
        _flipTimer.Start(_flipSpeed, true);
        

    }
    
    private void FlipCardBack()
    {
        Sounds.UiOnClick();
        _fliped = false;
        _currentFlipState = EFlipState.Back;
        _flipTimer.Start(_flipSpeed, false);
       
    }

    private void ListOfGOState(List<GameObject> list, bool state)
    {
        foreach (var go in list)
        {
            go.SetActive(state);
        }
    }
    
    /// <summary>
    /// A back-facing card only flips to its face. A face-up card runs Execute and, while the
    /// tutorial is at "SelectBuildingInShop", completes that step.
    /// </summary>
    public virtual void OnCardClickUI()
    {
        if (_currentFlipState == EFlipState.Back)
        {
            FlipCardFace();
        }
        else
        {
            Execute();
            if (TutorialManager.Instance != null && TutorialManager.Instance.curentCommandName == "SelectBuildingInShop")
            {
                TutorialManager.Instance.SetKeyComplete("SelectBuildingInShop");
            }
        }

    }

    public void OnInfoButtonClickUI()
    {
        FlipCardBack();
    }

    internal virtual void Execute()
    {
    }

    public virtual void InitShopCard(CCategoryShopList a)
    {
    }

    /// <summary>
    /// Runs each time the card is taken from the pool. It resets the angle, shows the face objects,
    /// moves the body last among its siblings, builds a fresh flip timer with the tick callback and
    /// restores the default scale before base.OnPop.
    /// </summary>
    public override void OnPop()
    {
        OnFlipTimerDone();
        _currentFlipState = EFlipState.Face;
        OnFlipHalf();
        _body.SetAsLastSibling();

        _flipTimer = new BaseTimer(OnFlipTimerDone);
        _flipTimer.AddCallbackOfEachTick(OnTimerTick);
        _body.SetDefaultScale();
        
        base.OnPop();
    }

    public override void BeforeRelease()
    {
        // _flipTimer is created only in OnPop, so this relies on the card having been popped
        // first.
        _flipTimer.Stop(false);
        _currentFlipState = EFlipState.Face;
        _rigthComponent.ResetColor();
        base.BeforeRelease();
    }

    /// <summary>
    /// Sets the title and info texts according to the build category, with keys built from ItemID,
    /// for example "Building." followed by the ID. Decorations keep the Title the subclass already
    /// set and get blank info texts.
    /// </summary>
    protected void Localize(EBuildCategory buildCategory)
    {
        switch (buildCategory)
        {
            case EBuildCategory.Buildings:
                Title = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building." + ItemID);
                Utility.SetValueText(_titleDescText, string.Empty);
                Utility.SetValueText(_countdownText, string.Empty);
                Utility.SetValueText(_titleText, Title);
                Utility.SetValueText(_infoTitleText, Title);
                Utility.SetLocalizeText(_infoDescText, "Building.info." + ItemID);
                break;
            case EBuildCategory.Traps:
                Title = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Trap." + ItemID);
                Utility.SetValueText(_titleDescText, string.Empty);
                Utility.SetValueText(_countdownText, string.Empty);
                Utility.SetValueText(_titleText, Title);
                Utility.SetValueText(_infoTitleText, Title);
                Utility.SetLocalizeText(_infoDescText, "Trap.info" + ItemID);
                break;
            case EBuildCategory.Decorations:
                Utility.SetValueText(_titleDescText, string.Empty);
                Utility.SetValueText(_countdownText, string.Empty);
                Utility.SetValueText(_infoDescText, string.Empty);
                Utility.SetValueText(_infoTitleText, string.Empty);
                Utility.SetValueText(_titleText, Title);
                break;
            case EBuildCategory.Sheilds:
                Title = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Shield." + ItemID);
                Utility.SetValueText(_titleDescText, string.Empty);
                Utility.SetValueText(_levelNeedText, string.Empty);
                Utility.SetValueText(_countText, string.Empty);
                Utility.SetValueText(_titleText, Title);
                Utility.SetValueText(_infoTitleText, Title);
                Utility.SetLocalizeText(_infoDescText, "Shield.Description." + ItemID);
                break;
        }
    }
    #endregion
}
