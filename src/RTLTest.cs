/*
 * Inspector toggles that drive an RTLMirror on the same object. ExecuteInEditMode lets Update run
 * in the editor, and each toggle clears itself after one use, so it works like a button.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class RTLTest : MonoBehaviour
{
    public RTLMirror root;
    public bool useChangeState;
    public bool colect;
    public bool testRTL;
    public bool setRTL;

    public bool setCenterOfPivotForReverts;

    void Awake()
    {
        root = GetComponent<RTLMirror>();
    }

    void Update()
    {
        if (root != null)
        {
            if (colect)
            {
                colect = false;
                root.Collect();
            }

            if (testRTL)
            {
                testRTL = false;
                root.RTLState(setRTL);
                if (useChangeState)
                {
                    // With useChangeState set, each test flips between RTL and LTR.
                    setRTL = !setRTL;
                }
            }

            if (setCenterOfPivotForReverts)
            {
                setCenterOfPivotForReverts = false;
                throw new NotImplementedException("set pivot of all remerrts of current mirror");
            }
        }
    }
}
