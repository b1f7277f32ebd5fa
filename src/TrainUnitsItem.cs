/*
 * Drives one entry of the barracks training panel: either a train button for a unit type or a
 * queued group of that type showing its count and a countdown slider. The two InitData overloads
 * pick the mode, SetCommonInfo switches the matching element groups, and Update reads the
 * spawner's active entry for the current barracks to fill the countdown. Pressing and holding
 * starts a coroutine that, after one second, grows a pending amount and reports it through the
 * hold callback. Releasing or leaving the item sends that amount to the server as one group
 * request. Removal uses a parallel hold coroutine, and _blockHold, shared by both paths, stops
 * hold growth and ignores clicks while set.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TrainUnitsItem : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
{
    [SerializeField]
    private Transform _selfTransform;

    [SerializeField]
    private Image _unitImage;

    [SerializeField]
    private Text _levelText;

    [SerializeField]
    private Text _priceText;

    [SerializeField]
    private Text _countText;

    [SerializeField]
    private GameObject _infoButton;

    [SerializeField]
    private Slider _progressSlider;

    [SerializeField]
    private Text _timeText;

    [SerializeField]
    private GameObject removeButton;

    [SerializeField]
    private GameObject[] _buttonElements;

    [SerializeField]
    private GameObject[] _inProgressElements;

    [SerializeField]
    private Material _grayscaleMaterial;
    
    [SerializeField]
    private NetworkButton _unitNetworkButton;

    public Transform GetTransform
    {
        get { return _selfTransform; }
    }

    /// <summary>
    /// Chosen by the InitData overload that ran last; Update, SetCommonInfo and IsSliderNeeds
    /// branch on it.
    /// </summary>
    private TrainUnitsItemType _itemType;
    private UnitsStaticData _info;
    private EUnitTypeID _unitTypeId;
    /// <summary>
    /// Current cycle building cast to Barracks; null when that building is not a Barracks, so
    /// Update and CheckAvailable fetch it again when it is missing.
    /// </summary>
    private Barracks _barrack;
    private int _count;
    /// <summary>
    /// Set when hold growth reaches a capacity limit or while a group request awaits its reply; it
    /// ends both hold loops and makes the remove click and train click do nothing.
    /// </summary>
    private bool _blockHold;
    /// <summary>
    /// Gates OnTrainClick and OnPointerDown; set by Enable and Disable and cleared once the
    /// tutorial unit limit is reached.
    /// </summary>
    private bool _isEnabled;

    void OnEnable()
    {
        _barrack = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding() as Barracks;

        // During the tutorial, once the tutorial's counted units reach the configured limit, the
        // item stops accepting training and the tutorial step is marked complete.
        if (SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial() && TrainUnitsUI.Instance.GetUnitsCountForTutorial() >= ConstConfig.TUTORIAL_UNITS_TRAIN_COUNT)
        {
            _isEnabled = false;
            SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("TraningUnits");
        }
    }

    /// <summary>
    /// Button mode: level comes from research, and the price shown is that level's elixir training
    /// cost.
    /// </summary>
    public void InitData(UnitsStaticData info)
    {
        _itemType = TrainUnitsItemType.Button;
        _info = info;
        _unitTypeId = (EUnitTypeID)_info.id;

        SetCommonInfo();

        int level =  SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentUnitLevel(_unitTypeId);
        Utility.SetValueText(_levelText, level.ToString());
        Utility.SetValueText(_priceText, info.GetLevelsData(level).trainingElixirCost.ToString());
    }

    /// <summary>
    /// In-progress mode: shows the queued count through the localized "x.value" format instead of
    /// level and price.
    /// </summary>
    public void InitData(UnitsStaticData info, int count)
    {
        _itemType = TrainUnitsItemType.InProgress;
        _info = info;
        _unitTypeId = (EUnitTypeID)_info.id;
        _count = count;

        SetCommonInfo();

        _countText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("x.value", count);
    }

    /// <summary>
    /// Shows only the element group that matches _itemType, skipping null entries, then sets the
    /// small icon for the player's faction.
    /// </summary>
    private void SetCommonInfo()
    {
        int i = 0;
        for (i = 0; i < _buttonElements.Length; i++)
        {
            if (_buttonElements[i] != null && _buttonElements[i].gameObject != null)
            {
                _buttonElements[i].gameObject.SetActive(_itemType == TrainUnitsItemType.Button);
            }
        }

        for (i = 0; i < _inProgressElements.Length; i++)
        {
            if (_inProgressElements[i] != null)
            { 
                _inProgressElements[i].gameObject.SetActive(_itemType == TrainUnitsItemType.InProgress);
            }
        }

        // Only hides the slider here; turning it on is left to Update, which checks the spawner
        // every frame.
        if (!IsSliderNeeds())
        {
            ToogleSliderActive(false);
        }

         _unitImage.sprite = ScriptableSingleton<UnitsSettings>.Instance.GetSmallIcon(_unitTypeId, UserData.isNinjaFaction);

		// In-progress items lose their remove button while the tutorial runs.
		if (_itemType == TrainUnitsItemType.InProgress)
		{
			if (SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
			{
				removeButton.SetActive(false);
			}
		}
    }

    void Update()
    {
        if (_barrack == null)
        { 
            _barrack = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding() as Barracks;
        }

        // Button-mode items have no countdown, and nothing can be read without a barracks.
        if (_itemType == TrainUnitsItemType.Button || _barrack == null)
            return;

        if(IsSliderNeeds())
        {
            ToogleSliderActive(true);

            // Seconds left is the spawn's lastTime minus the server time; one second is added
            // before display and before computing progress.
            double timeRemainder = UnitsSpawner.Instance.activeWarriorInSpawn[_barrack.id].lastTime - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
            double showRemainder = timeRemainder + 1.0f;
			double countTime = UnitsSpawner.Instance.activeWarriorInSpawn[_barrack.id].productionTime;
		   
            // Example: lastTime 1000, server time 990, productionTime 20 gives remainder 10, shown
            // as 11, and a slider value of 1 - 11/20 = 0.45.
            float percent = (float)(1.0f - (showRemainder / countTime));
            
            Utility.SetValueText(_timeText, Helper.CovertTimeFromSecond(showRemainder));
            // The slider value is assigned only when it differs.
            if (_progressSlider.value != percent)
            {        
                _progressSlider.value = percent;
            }
        }
        else
        {
            ToogleSliderActive(false);
        }
    }

    /// <summary>
    /// True only when the spawner has a non-null active entry for this barracks whose unit type
    /// equals this item's type; it reads _barrack.id, so the barracks must already be set.
    /// </summary>
    public bool IsSliderNeeds()
    {
        return ((UnitsSpawner.Instance.activeWarriorInSpawn != null) 
            && UnitsSpawner.Instance.activeWarriorInSpawn.ContainsKey(_barrack.id)
            && (UnitsSpawner.Instance.activeWarriorInSpawn[_barrack.id] != null)
            && (UnitsSpawner.Instance.activeWarriorInSpawn[_barrack.id].typeID == _unitTypeId));
    }   

    public void ToogleSliderActive(bool enable)
    {
        // Leaves things as they are when the slider already matches; the time text is always
        // switched together with it.
        if (_progressSlider.gameObject.activeSelf == enable)
            return;

        _progressSlider.gameObject.SetActive(enable);
        _timeText.gameObject.SetActive(enable);
    }

    /// <summary>
    /// If the barracks level meets the unit's required level, the item is enabled only when free
    /// space covers one unit's housing space, e.g. free 4 with housing 5 disables it; below the
    /// required level it is disabled and its button elements give way to the info button.
    /// </summary>
    public void CheckAvailable(int barracksFreeSpace)
    {
        if (_barrack == null)
        {
            _barrack = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding() as Barracks;
        }
        if (_barrack.level >= _info.neededBarrackLevel)
        {
            if (barracksFreeSpace < _info.housingSpace)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }
        else
        {
            Disable();
            HideInfoFields();
        }
    }

    /// <summary>
    /// Re-runs the button-mode InitData, which also sets the mode to Button.
    /// </summary>
    public void RefreshData()
    {
        InitData(_info);
    }

    private void Enable()
    {
        _isEnabled = true;
        for (int i = 0; i < _buttonElements.Length; i++)
        {
            if (_buttonElements[i] != null)
            {
                _buttonElements[i].gameObject.SetActive(true);
            }
        }
        // Clearing the material removes the grayscale look set by Disable.
        _unitImage.material = null;
    }

    /// <summary>
    /// Only greys the icon and clears _isEnabled; button elements stay visible, and presses are
    /// rejected through _isEnabled.
    /// </summary>
    private void Disable()
    {
        _isEnabled = false;
        _unitImage.material = _grayscaleMaterial;
    }

    private void HideInfoFields()
    {
        for (int i = 0; i < _buttonElements.Length; i++)
        {
            if (_buttonElements[i] != null && _buttonElements[i].gameObject != null)
            {
                _buttonElements[i].gameObject.SetActive(false);
            }
        }

        _infoButton.SetActive(true);
    }

    public void OnInfoButtonClick()
    {
        // Works when no TutorialManager exists or the tutorial is off; it closes the training
        // window before opening the unit info window at the researched level.
        if (TutorialManager.Instance == null || !TutorialManager.Instance.isTutorial())
        {
            ((TrainUnitsWindow)WindowsManager.findInstance.trainingUnitsPanel).CloseWindow();
            WindowsManager.findInstance.ShowUnitInfoWindow(
                (EUnitTypeID)_info.id,
                ResearcesManager.Instance.GetCurrentUnitLevel((EUnitTypeID)_info.id),
                UnitInfoUI.InfoWindowType.UnitInfo);
        }
    }

    public void OnRemoveButtonClick()
    {
        if (_blockHold)
            return;

        // Barracks capacity counts used housing space (free space elsewhere is totalCapacity minus
        // capacity), so the first spawner unit of this type gives the amount to release.
        for (int i = 0; i < UnitsSpawner.Instance.units.Length; i++)
        {
            if (UnitsSpawner.Instance.units[i].typeID == _unitTypeId)
            {
                _barrack.capacity -= UnitsSpawner.Instance.units[i].data.housingSpace;
                break;
            }
        }

        UnitsSpawner.Instance.RemoveWarriorSpawn(_unitTypeId, _barrack.id, null);
    }

    /// <summary>
    /// Same release as the remove click, but it also lowers the local count and writes it as "x"
    /// plus the number, without the localized format.
    /// </summary>
    private void RemoveUnitWithoutUpdate()
    {
        for (int i = 0; i < UnitsSpawner.Instance.units.Length; i++)
        {
            if (UnitsSpawner.Instance.units[i].typeID == _unitTypeId)
            {
                _barrack.capacity -= UnitsSpawner.Instance.units[i].data.housingSpace;
                break;
            }
        }

        UnitsSpawner.Instance.RemoveWarriorSpawn(_unitTypeId, _barrack.id, null);

        _count--;

        Utility.SetValueText(_countText, "x" + _count);
    }

    public void OnTrainClick()
    {
        if (!_isEnabled || _blockHold)
            return;

        Sounds.UiOnClick();

        if (SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial() && TrainUnitsUI.Instance.GetUnitsCountForTutorial() >= ConstConfig.TUTORIAL_UNITS_TRAIN_COUNT)
        {
            _isEnabled = false;
            SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("TraningUnits");
            return;
        }

        // Picks the first ArmyCamp entry, if any, and stops after one iteration.
        Camp camp = null;

        if (SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.ContainsKey(SceneBuilder.BuildingTypeID.ArmyCamp))
        {
            for (int i = 0; i < SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ArmyCamp].Count; i++)
            {
                camp = SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ArmyCamp][i] as Camp;
                break;
            }
        }

        // A single click starts one unit through the spawner, handing it the network button.
        UnitsSpawner.Instance.StartSpawnWarrior(_unitTypeId, _unitNetworkButton);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!_isEnabled)
            return;

        // Started by name so ResetUnitTimer can stop it by the same string, which works only for
        // coroutines started with a string.
        StartCoroutine("EHoldPressAdd");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Release commits whatever amount the hold built up; a short tap leaves it at zero and
        // only resets.
        TrainUnits();        
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Dragging off the item commits the hold exactly like a release.
        TrainUnits();       
    }

    public void OnRemovePointerDown()
    {
        StartCoroutine("EHoldPressRemove");
    }

    public void OnRemovePointerUp()
    {
        RemoveUnits();
    }

    /// <summary>
    /// Hold state: _holdTimer counts time since press, the two step timers count time between
    /// steps, _trainUnitCount is pending housing space (not units), and _timerIndex is the growth
    /// exponent.
    /// </summary>
    private float _holdTimer;
    private float _addUnitTimer;
    private float _removeUnitTimer;
    private int _trainUnitCount;
    private int _removeUnitCount;
    private int _timerIndex;

    private IEnumerator EHoldPressAdd()
    {
        while (!_blockHold)
        {
            // Nothing grows during the first second of a hold; after that a step runs each time
            // more than 0.2 s has gathered.
            _holdTimer += Time.deltaTime;
            if (_holdTimer > 1.0f)
            {
                _addUnitTimer += Time.deltaTime;
                if (_addUnitTimer > 0.2f)
                {
                    Barracks barrack = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding() as Barracks;
                    // Grows only while free space (totalCapacity minus capacity) exceeds what is
                    // already pending.
                    if (barrack.totalCapacity - barrack.capacity > _trainUnitCount)
                    {
                        _timerIndex++;
                        // The cast truncates the power before multiplying, so with housing space 5
                        // the steps add 5, 5, 5, then 10 from index 4 (1.2^4 is about 2.07).
                        _trainUnitCount += (int)Mathf.Pow(1.2f, _timerIndex) * _info.housingSpace;
                        if (TutorialManager.Instance != null && TutorialManager.Instance.isTutorial())
                        {
                            int unitsOnScene = 0;

                            if (ElementRegistrator.Instance.activeUnits.ContainsKey(EUnitTypeID.Barbarian))
                            {
                                unitsOnScene = ElementRegistrator.Instance.activeUnits[EUnitTypeID.Barbarian].Count;
                            }                            

                            // In the tutorial the pending amount is capped one below total
                            // capacity minus Barbarians on the scene; hitting the cap reports it,
                            // blocks the hold and leaves the loop.
                            if (_trainUnitCount > barrack.totalCapacity - unitsOnScene)
                            {
                                _trainUnitCount = barrack.totalCapacity - unitsOnScene - 1;
                                if (_holdCallback != null)
                                {
                                    _holdCallback(_unitTypeId, _trainUnitCount / _info.housingSpace);
                                }
                                _blockHold = true;
                                break;
                            }
                        }

                        // Example: total 20, used 12, so free 8; pending 5 grows to 10, is clamped
                        // to 8 and reported as 8/5 = 1 unit, then the hold is blocked.
                        if (barrack.totalCapacity - barrack.capacity < _trainUnitCount)
                        {
                            _trainUnitCount = barrack.totalCapacity - barrack.capacity;
                            _addUnitTimer = 0.0f;
                            if (_holdCallback != null)
                            {
                                _holdCallback(_unitTypeId, _trainUnitCount / _info.housingSpace);
                            }
                            _blockHold = true;
                        }
                    }

                    _addUnitTimer = 0.0f;

                    // Outside the tutorial every step reports the running unit count; this needs a
                    // TutorialManager to exist, and in the tutorial only the clamps report.
                    if (TutorialManager.Instance != null && !TutorialManager.Instance.isTutorial())
                    {
                        if (_holdCallback != null)
                        {
                            _holdCallback(_unitTypeId, _trainUnitCount / _info.housingSpace);
                        }
                    }                    
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Converts pending housing space to units by integer division and sends one group request if
    /// it still fits the free space; the reply clears _blockHold and fires the Add done callback
    /// whether or not it succeeded, and only error 0 creates the group in the spawner.
    /// </summary>
    public void TrainUnits()
    {
        if (_trainUnitCount > 0)
        {
            _blockHold = true;

            Barracks barrack = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding() as Barracks;
            if (barrack.totalCapacity - barrack.capacity >= _trainUnitCount)
            {
                SingletonMonoBehaviour<ClientServerManager>.Instance.StartCreatingGroupOfUnits(
                    (int)_unitTypeId,
                    _trainUnitCount / _info.housingSpace,
                    barrack.id,
                    _unitNetworkButton,
                    delegate(int error, double Time, int[] ids)
                    {
                        if (error == 0)
                        {
                            UnitsSpawner.Instance.CreateGroupWarrior(_unitTypeId, Time, barrack.id, ids);
                        }

                        if (_holdDoneCallback != null)
                        {
                            _holdDoneCallback(HoldAction.Add);
                        }
                        _blockHold = false;
                    });
            }
            else
            {
                _blockHold = false;
            }
        }
        // Runs on every release, including when nothing was pending or a request is still out.
        ResetUnitTimer();
    }
    
    /// <summary>
    /// Stops both hold coroutines by name and zeroes the add counters so the next press starts from
    /// the one-second delay.
    /// </summary>
    private void ResetUnitTimer()
    {
        StopCoroutine("EHoldPressAdd");
        StopCoroutine("EHoldPressRemove");
        _holdTimer = 0.0f;
        _trainUnitCount = 0;
        _addUnitTimer = 0.0f;
        _timerIndex = 0;
    }

    /// <summary>
    /// Receives the unit type and the pending amount converted to whole units.
    /// </summary>
    private Action<EUnitTypeID, int> _holdCallback;
    public void SetHoldCallback(Action<EUnitTypeID, int> callback)
    {
        _holdCallback = callback;
    }

    public enum HoldAction
    {
        Add,
        Remove
    }

    /// <summary>
    /// Told when a hold finishes: Add after the server replies, Remove when a remove hold ends.
    /// </summary>
    private Action<HoldAction> _holdDoneCallback;
    public void SetHoldDoneCallback(Action<HoldAction> callback)
    {
        _holdDoneCallback = callback;
    }

    /// <summary>
    /// After one second of holding, every step beyond 0.2 s removes one queued unit while the count
    /// is positive; _removeUnitCount grows by the truncated power of 1.2 and marks that a remove
    /// step happened.
    /// </summary>
    private IEnumerator EHoldPressRemove()
    {
        while (!_blockHold)
        {
            _holdTimer += Time.deltaTime;
            if (_holdTimer > 1.0f)
            {
                _removeUnitTimer += Time.deltaTime;
                if (_removeUnitTimer > 0.2f)
                {
                    if (_count > 0)
                    {
                        _timerIndex++;
                        _removeUnitCount += (int)Mathf.Pow(1.2f, _timerIndex);
                        if (_count <= 0)
                        {
                            _removeUnitTimer = 0.0f;
                            _blockHold = true;
                        }
                        _removeUnitTimer = 0.0f;
                        RemoveUnitWithoutUpdate();
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Only a hold that removed at least one unit clears the block and sends the Remove done
    /// callback; the timer reset runs either way.
    /// </summary>
    private void RemoveUnits()
    {
        if (_removeUnitCount > 0)
        {
            _blockHold = false;
            if (_holdDoneCallback != null)
            {
                _holdDoneCallback(HoldAction.Remove);
            }
        }
        ResetUnitTimer();
    }

    public enum TrainUnitsItemType
    {
        Button,
        InProgress
    }
}
