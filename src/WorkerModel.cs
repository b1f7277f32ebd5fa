/*
 * Keeps one lazily created record of free and total worker counts and reports changes through two
 * static callbacks. Initialize sets both counts, marks the record ready and fires both callbacks;
 * the setters fire only on a real change.
 */
using System;

public class WorkerModel
{
    private static WorkerModel _instance;

    public static WorkerModel Instance
    {
        get
        {
            // The first read of Instance creates the record, including reads made through IsInited
            // or Initialize.
            if (_instance == null)
            {
                _instance = new WorkerModel();
            }

            return _instance;
        }
    }

    public int WorkersTotal { get; private set; }
    public int WorkersFree { get; private set; }

    public static Action<int> OnFreeWorkerChangeValue;
    public static Action<int> OnTotalWorkerChangeValue;
    private bool _isInited;

    public static bool IsInited
    {
        get { return Instance._isInited; }
    }

    public static void Initialize(int free, int total)
    {
        Instance.WorkersFree = free;
        Instance.WorkersTotal = total;

        Instance._isInited = true;
        // These callbacks fire even when the values are unchanged, so listeners always receive the
        // starting counts.
        if (OnFreeWorkerChangeValue != null)
        {
            OnFreeWorkerChangeValue(Instance.WorkersFree);
        }
        
        if (OnTotalWorkerChangeValue != null)
        {
            OnTotalWorkerChangeValue(Instance.WorkersTotal);
        }
    }

    public void SetTotalWorkersValue(int total)
    {
        // Setting 5 when the total is already 5 raises no event.
        if (WorkersTotal != total)
        {
            WorkersTotal = total;
            if (OnTotalWorkerChangeValue != null)
            {
                OnTotalWorkerChangeValue(WorkersTotal);
            }
        }
    }

    public void SetFreeWorkersValue(int free)
    {
        if (free != WorkersFree)
        {
            WorkersFree = free;
            if (OnFreeWorkerChangeValue != null)
            {
                OnFreeWorkerChangeValue(WorkersFree);
            }
        }
    }

    public void DestoryInstance()
    {
        // The static callbacks stay attached. The next Instance read builds a new record with zero
        // counts and IsInited false.
        _instance = null;
    }
}
