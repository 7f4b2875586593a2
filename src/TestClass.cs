/*
 * Debug helper: GoNow logs each frame of the current call stack as an error, with its file,
 * method, line and column.
 */
using UnityEngine;

public class TestClass
{
    public TestClass() { }

    static public void GoNow()
    {
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(true);

        foreach (var frame in stackTrace.GetFrames())
        {
           Debug.LogError(frame.GetFileName() + ", " + frame.GetMethod() + ", " + frame.GetFileLineNumber() + ", " + frame.GetFileColumnNumber());
        }
    }
}
