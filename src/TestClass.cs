using UnityEngine;

public class TestClass
{
    public TestClass() { }

    static public void GoNow()
    {
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(true);

        foreach (var keep in stackTrace.GetFrames())
        {
           Debug.LogError(keep.GetFileName() + ", " + keep.GetMethod() + ", " + keep.GetFileLineNumber() + ", " + keep.GetFileColumnNumber());
        }
    }
}
