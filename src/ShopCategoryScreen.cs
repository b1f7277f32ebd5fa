/*
 * Fills the shop grid with cards for one category, one card per timer tick so they appear in
 * sequence, and keeps the gold, oil and gem labels in step with the user's balances. LoadCategory
 * or OpenOneShopItem picks the item list and card prefab, sizes the grid, resets the counter and
 * starts the looping timer. Update drives the timer, each Tick takes one pooled card and
 * initializes it, and the timer stops once the list is used up. For treasures, every shown card is
 * also cached together with its item so that TreacuresUpdate can later swap or remove it. FreePool
 * releases the items' resources and returns the current prefab's cards to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CynoTorLibrary.BaseScript;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

using BuildingTypeID = SceneBuilder.BuildingTypeID;

public class ShopCategoryScreen : MonoBehaviour
{
    #region UnityLink

    [SerializeField] private Text _lablelGems;
    [SerializeField] private Text _lablelGold;
    [SerializeField] private Text _lablelOil;
    [SerializeField] private GridLayoutGroup _place;
    [SerializeField] private RectTransform _placeForGrid;
    [SerializeField] private MPoolObject _sheild;
    [SerializeField] private MPoolObject _build;
    [SerializeField] private MPoolObject _consume;

    #endregion

    #region Variable

    /// <summary>
    /// Delay passed to the timer's Start in both loading methods, so it sets the pace at which
    /// cards appear.
    /// </summary>
    public float ElementShowSpeed = 0.05f;
    private PoolGeneratorDynamic _pool;
    private List<CCategoryShopList> _elements = new List<CCategoryShopList>();
    /// <summary>
    /// This list is filled only for treasures. It pairs each pooled card with the item it shows so
    /// that TreacuresUpdate can find the card again.
    /// </summary>
    private List<SCachedItem> _showedElements = new List<SCachedItem>();
    private BaseTimer _timer;
    private int _number;
    private LanguageKeys.EShopCategory _category;
    private MPoolObject _currPrefab;

    #endregion

    #region Property

    /// <summary>
    /// The pool is created lazily on first use and rooted at the grid's GameObject.
    /// </summary>
    private PoolGeneratorDynamic GetPoolPrefab
    {
        get
        {
            if (_pool == null)
            {
                _pool = new PoolGeneratorDynamic();
                _pool.InitRoot(_place.gameObject);
            }

            return _pool;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Each tick shows the next element and advances _number. Once all elements have been shown the
    /// timer stops, so an empty list stops the timer on its first tick.
    /// </summary>
    private void Tick()
    {
        if (_number < _elements.Count)
        {
            InitElement(_elements[_number++]);
        }
        else
        {
            _timer.Stop(false);
        }
    }

    #endregion

    #region UnityEngine callback

    private void Awake()
    {
        // The timer has to exist before LoadCategory or OpenOneShopItem call Start on it.
        InitTimer();

        // These handlers are added in Awake and removed in OnDestroy; they write to these labels
        // whenever the values change.
        UserData.OnGoldCurrentValueChanged += OnGoldValueChange;
        UserData.OnOilCurrentValueChanged += OnOilValueChange;
        UserData.OnGemsCurrentValueChanged += OnGemsValueChanged;
    }

    private void OnDestroy()
    {
        UserData.OnGoldCurrentValueChanged -= OnGoldValueChange;
        UserData.OnOilCurrentValueChanged -= OnOilValueChange;
        UserData.OnGemsCurrentValueChanged -= OnGemsValueChanged;
    }

    private void OnGoldValueChange(int val, int maxVal) { Utility.SetValueText(_lablelGold, val); }

    private void OnOilValueChange(int val, int maxVal) { Utility.SetValueText(_lablelOil, val); }

    private void OnGemsValueChanged(int val) { Utility.SetValueText(_lablelGems, val); }

    /// <summary>
    /// The events only report changes, so on every enable the labels are refreshed from the current
    /// values. This step is skipped while no UserData instance exists.
    /// </summary>
    private void OnEnable()
    {
        if (SingletonMonoBehaviour<UserData>.Instance != null)
        {
            Utility.SetValueText(_lablelGold, SingletonMonoBehaviour<UserData>.Instance.CurrentGold);
            Utility.SetValueText(_lablelOil, SingletonMonoBehaviour<UserData>.Instance.CurrentBlackOil);
            Utility.SetValueText(_lablelGems, SingletonMonoBehaviour<UserData>.Instance.Gems);
        }
    }

    private void InitTimer()
    {
        if (_timer == null)
        {
            _timer = new BaseTimer(Tick);
            // The timer loops, so Tick keeps firing until it stops the timer itself.
            _timer.IsLoop = true;
        }
    }

    #endregion

    #region Api

    public void LoadCategory(LanguageKeys.EShopCategory category)
    {
        // _elements must be set before GridSettings runs, because the grid layout depends on the
        // element count.
        _elements = ShopHandler.GetItems(category);
        _category = category;

        // Treasures use the consumable card, shields use the shield card, and every other category
        // uses the building card.
        switch (category)
        {
            case LanguageKeys.EShopCategory.CategoryTreasures:
                _currPrefab = _consume;
                break;
            case LanguageKeys.EShopCategory.CategoryShields:
                _currPrefab = _sheild;
                break;
            default:
                _currPrefab = _build;
                break;
        }

        GridSettings();

        // Resetting the counter and restarting the timer shows the whole list again from its first
        // item.
        _number = 0;
        _timer.Start(ElementShowSpeed);
        // Only the treasure cache is cleared here. For other categories the cache is left as it
        // is, and InitElement never adds to it.
        if (_category == LanguageKeys.EShopCategory.CategoryTreasures)
        {
            _showedElements.Clear();
        }
    }

    private void Update()
    {
        if (_timer != null && _timer.IsEnabled)
        {
            _timer.Update(Time.deltaTime);
        }
    }

    private MPoolObject GetPrefab
    {
        get { return _currPrefab; }
    }

    private void InitElement(CCategoryShopList a)
    {
        // If Take returns nothing, the element is skipped, yet Tick has already advanced _number
        // past it.
        var item = GetPoolPrefab.Take(GetPrefab);
        if (item != null)
        {
            if (_category == LanguageKeys.EShopCategory.CategoryTreasures)
            {
                 _showedElements.Add(new SCachedItem()
                {
                    Pool = item,
                    ShopItem = a
                });
            }

           

            // The card is filled through its ShopItem component, and the subclass on the prefab
            // decides how the item is shown.
            var script = item.GetComponent<ShopItem>();
            if (script != null)
            { 
                script.InitShopCard(a);
            }
        }
    }

    public void FreePool()
    {
        foreach (var item in _elements)
        {
            item.FreeResource();
        }

        // Only the current prefab's cards are freed, so this has to run before another load
        // changes _currPrefab.
        GetPoolPrefab.FreePull(GetPrefab);
    }

    private void GridSettings()
    {
        // A width-to-height ratio below 1.34 counts as a small screen. For example, 1024x768 gives
        // 1.33 and therefore a constraint count of 2, while 1920x1080 gives 1.78 and a count of 1.
        // Three or fewer elements always force a count of 1.
        bool isHaveSmallScreen = (float)Screen.width/(float)Screen.height < 1.34;

        _place.constraintCount = isHaveSmallScreen ? 2 : 1;

        if (_elements.Count <= 3)
        {
            _place.constraintCount = 1;
        }

        // Available height equals the rect height minus top and bottom padding and the spacing
        // between rows. For example, 600 - 20 - 20 - 10 gives 550 with a count of 2.
        float height = _placeForGrid.rect.height -
                       _place.padding.top -
                       _place.padding.bottom -
                       (_place.constraintCount - 1)*_place.spacing.y;

        // On small screens the cell height is always halved, even when the count was forced to 1.
        // In the example above this gives 275.
        if (isHaveSmallScreen)
        {
            _place.cellSize = new Vector2(_place.cellSize.x, height/2f);
        }
        else
        {
            _place.cellSize = new Vector2(_place.cellSize.x, height/_place.constraintCount);
        }
    }

    /// <summary>
    /// Rereads the treasure items and, for each shown element, looks for an unpaid item of the same
    /// paid category. The cached card is then either re-initialized with that item or returned to
    /// the pool along with its element.
    /// </summary>
    public void TreacuresUpdate()
    {
        var tempList = ShopHandler.GetItems(LanguageKeys.EShopCategory.CategoryTreasures);
        
        for (var i = 0; i < _elements.Count; i++)
        {
            var find = tempList.FirstOrDefault(tl => tl.PaidCategory == _elements[i].PaidCategory && !tl.IsPaid); 
            if (find == null)//ищем новый трежур
            {
                for (int j = 0; j < _showedElements.Count; j++)
                {
                    if (!_showedElements[j].ShopItem.IsPaid)
                    {
                        if (_showedElements[j].ShopItem.PaidCategory == _elements[i].PaidCategory)
                        {
                            // Only the first matching unpaid cached card is freed for each removed
                            // element.
                            _showedElements[j].Pool.FreeObject();
                            _showedElements.RemoveAt(j);
                            break;
                        }
                    }
                }
                
                _elements.RemoveAt(i);
                // Stepping back keeps the loop on the element that moved into the removed slot.
                i--;
            }
            else // находим нужный трежур и меняем ему отображение
            {
                for (var j = 0; j < _showedElements.Count; j++)
                {
                    if (!_showedElements[j].ShopItem.IsPaid)
                    {
                        if (_showedElements[j].ShopItem.PaidCategory == _elements[i].PaidCategory)
                        {
                            // Only the first matching unpaid card gets the new item.
                            var script = _showedElements[j].Pool.GetComponent<ShopItem>();
                            if (script != null)
                            {
                                script.InitShopCard(find);
                            }
                            break;
                        }
                    }   
                }
                
            }
        }
    }

    /// <summary>
    /// Shows a single card. The list is cleared, and the item whose ItemID equals id becomes the
    /// only element, with the same prefab choice as LoadCategory. Unlike LoadCategory, this does
    /// not clear the treasure cache.
    /// </summary>
    public void OpenOneShopItem(LanguageKeys.EShopCategory category, BuildingTypeID id)
    {
        _elements.Clear();
        var list = ShopHandler.GetItems(category);
        _category = category;

        switch (category)
        {
            case LanguageKeys.EShopCategory.CategoryTreasures:
                _currPrefab = _consume;
                break;
            case LanguageKeys.EShopCategory.CategoryShields:
                _currPrefab = _sheild;
                break;
            default:
                _currPrefab = _build;
                break;
        }

        // GridSettings runs while _elements is still empty, so the count check forces a constraint
        // count of 1.
        GridSettings();

        var itemOne = list.FirstOrDefault(e => e.ItemID == (int)id);
        if (itemOne != null)
        {
            _elements.Add(itemOne);
        }
        else
        {
            // When no item matches, the error is logged and the timer still starts with an empty
            // list. It then stops on its first tick.
            Debug.LogError("Some ID error !!!\n" + Environment.StackTrace);
        }
        _number = 0;
        _timer.Start(ElementShowSpeed);
    }

    #endregion
}
