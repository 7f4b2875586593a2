using UnityEngine;

/// <summary>
/// Maintains the states of the game and provides a container to execute the mode within the game
/// </summary>
public abstract class GameModeBase
{
    /// <summary>
    /// Call when all assets are resident and ready
    /// </summary>
    public GameModeLoaded gameModeLoaded;
    /// <summary>
    /// Call to update any loading assets progress
    /// </summary>
    public GameModeProgress gameModeProgress;

    /// <summary>
    /// Shared by every mode because it is static. The championship screen adds one on each Session
    /// call.
    /// </summary>
    public static int sessionVisit = 0;

    /// <summary>
    /// Does nothing unless a mode overrides it.
    /// </summary>
    public virtual void Session()
    {
    }

    public virtual void ManualUpdate(GameModeMachine m)
    {
    }

    public virtual void ManualFixedUpdate(GameModeMachine m)
    {
    }

    /// <summary>
    /// Tears down what Open created. The default has nothing to clear.
    /// </summary>
    public virtual void Close(GameModeMachine m)
    {
    }

    public virtual void Open(GameModeMachine m)
    {
    }

    /// <summary>
    /// <see cref="GameModeLoaded"/>
    /// </summary>
    public virtual void Loaded(GameModeMachine m)
    {
    }

    /// <summary>
    /// Call to refresh any session dependent data
    /// </summary>
    public virtual void Refresh()
    {
    }

    /// <summary>
    /// Overriden to provide the special "All Purpose" GUI for this mode
    /// </summary>
    public virtual void ManualGUI(GameModeMachine m)
    {
    }
}
