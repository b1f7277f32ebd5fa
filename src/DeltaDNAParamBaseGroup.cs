/*
 * Base for a group of named event parameters collected in eventParams; subclasses must override
 * init, which throws here.
 */
using System;
using System.Collections.Generic;

public class DeltaDNAParamBaseGroup
{
    public const string COUNT               = "Count";
    public const string MIN                 = "Min";
    public const string MAX                 = "Max";
    public const int    ONE_VALUE           = 1;
    public const int    ZERO_VALUE          = 0;
    public const int    MAX_INT_VALUE       = 2147483647;

    public Dictionary<string, object>     eventParams = new Dictionary<string, object>();

    protected virtual void init()
    {
        throw new Exception("This method should been overrided by child");
    }

    public void           registerParam(string key, object value)
    {
        // Dictionary.Add throws ArgumentException when the key is already registered.
        eventParams.Add(key, value);
    }
}
