/*
 * Reveals a list of achievements one row at a time. Show stores the list and starts a looping
 * timer. Each Tick pops a pooled row, fills it with the next item and advances _number, and the
 * timer stops once the list is used up. Update drives the timer with frame time. Disabling the
 * object frees the pooled rows and stops the timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsUI : Window
{
    [SerializeField]
    private MPoolObject _elementPrefab;
    [SerializeField]
    private GameObject _elementPlace;

    protected CynoTorLibrary.BaseScript.BaseTimer _timer;
    private int _number = 0;

    protected List<CUIAchievementData> elements = new List<CUIAchievementData>();

    public float ElementShowSpeed = 0.2f;

    private void InitTimer()
    {
        if (_timer == null)
        {
            _timer = new CynoTorLibrary.BaseScript.BaseTimer(Tick);
            _timer.IsLoop = true;
        }
    }

    protected IPool _pool;

    protected virtual void Awake()
    {
        InitTimer();
        _pool = new MPool();
        _pool.IsExtensible = true;
        // The pool is created with 12 rows under _elementPlace and marked extensible.
        _pool.InitializePull(_elementPrefab, _elementPlace, 12);
    }

    public virtual void Show(List<CUIAchievementData> elem)
    {
        // InitTimer is repeated here so the timer exists even if Show runs before Awake.
        InitTimer();
        elements = elem;
        // Restarting at 0 replays the whole new list from its first item.
        _number = 0;
        _timer.Start(ElementShowSpeed);
    }

    public virtual void Hide()
    {
        _pool.FreePull();
        _timer.Stop();
    }

    private void Tick()
    {
        if (_number < elements.Count)
        {
            InitAchievementElement(elements[_number]);
            ++_number;
        }
        else
        {
            _timer.Stop();
        }
    }
    private void InitAchievementElement(CUIAchievementData a)
    {
        // A pooled object without an AchievementElement component is popped but left unfilled.
        MPoolObject element = _pool.Pop() as MPoolObject;

        if (element != null)
        {
            AchievementElement res = element.GetComponent<AchievementElement>();
            if (res != null)
            {
                res.SetValues(a);
            }
        }
    }

    private void Update()
    {
        if (_timer != null && _timer.IsEnabled)
        {
            _timer.Update(Time.deltaTime);
        }
    }

    private void OnDisable()
    {
        // Disabling frees every pooled row and stops the timer, so reopening needs a fresh Show.
        Hide();
    }
}
