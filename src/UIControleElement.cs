/*
 * Wraps a UI element so that update writes a string only when it differs from what is shown.
 * Subclasses supply the comparison and the write, and the base versions throw.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ControlledElement<T>
{
    
    public  T controlledElement;

    protected virtual void _process (string value)
    {
        throw  new Exception("This method should been overrided by child");
    }

    protected virtual bool validate (string value) 
    {
        throw new Exception("This method should been overrided by child");
    }

    public void update(string value)
    {
        // validate returning true means the value is already shown: with text "5", update("5")
        // writes nothing.
        if (validate(value))
            return;
        process(value);
    }

    protected void process (string value)
    {
        _process(value);
    }

  
}

[Serializable]
public class ControlledTextField : ControlledElement<Text>
{

    protected override void _process(string value)
    {
        // The write goes through Utility.SetValueText rather than assigning the text directly.
        Utility.SetValueText(controlledElement,value);
    }

    protected override bool validate(string value)
    {
        return controlledElement.text == value;
    }
}
[Serializable]
public class ControlledTextMeshField : ControlledElement<TextMesh>
{

    protected override void _process(string value)
    {
        controlledElement.text = value;
    }

    protected override bool validate(string value)
    {
        return controlledElement.text == value;
    }
}
