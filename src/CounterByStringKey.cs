/*
 * Counts occurrences per string key in one shared list reached through a lazily created instance:
 * Register raises a key's count and returns it, UnRegister lowers it but not below zero, and Init
 * drops every key. Keys are found by linear scan with string equality.
 */
using System.Collections.Generic;
using System.Linq;

public class CounterByStringKey
{
    private static CounterByStringKey _instance;
    private List<SPointer> _listOfPointers;

    public CounterByStringKey()
    {
        _listOfPointers = new List<SPointer>();
    }
    public static CounterByStringKey Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CounterByStringKey();
            }
            return _instance;
        }

    }

    public static uint Register(string key)
    {
        SPointer sPointer = Instance._listOfPointers.FirstOrDefault(sp => sp.Key == key);
        if (sPointer != null)
        {
            sPointer.Count++;
            return sPointer.Count;
        }
        // An unseen key starts at 1, so registering "a" twice returns 1 then 2.
        sPointer = new SPointer()
        {
            Key = key,
            Count = 1,
        };

        Instance._listOfPointers.Add(sPointer);
        return sPointer.Count;
    }
    public static uint UnRegister(string key)
    {
        SPointer sPointer = Instance._listOfPointers.FirstOrDefault(sp => sp.Key == key);
        if (sPointer != null)
        {
            // Stops the count at zero on repeated unregistering.
            if (sPointer.Count != 0)
            {
                sPointer.Count--;
            }
            return sPointer.Count;
        }
        // An unknown key is still stored, at 0, so a later Register returns 1.
        sPointer = new SPointer()
        {
            Key = key,
            Count = 0,
        };

        Instance._listOfPointers.Add(sPointer);
        return sPointer.Count;
    }

    public static void Init()
    {
		// Only the shared instance's list is reset; instances made with the public constructor are
		// never used by the static methods.
		Instance._listOfPointers = new List<SPointer>();
    }
}
