using UnityEngine;

/// <summary>
/// Abstract base whose virtual Update, taking a TrickMachine, does nothing by default.
/// </summary>
public abstract class TrickBase
{
    public virtual void Update(TrickMachine m) { }
}
