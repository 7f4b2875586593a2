/*
 * A lazily created single instance shows the logo UI. Within the same Open call, it asks the
 * machine to switch to the main menu. Close removes everything created under this mode's tag.
 */
using UnityEngine;

public class GameModeCompanyLogo : GameModeBase
{
	static GameModeCompanyLogo instance;

    public static GameModeCompanyLogo Instance
    {
        get
        {
			if (instance == null)
			{
                instance = new GameModeCompanyLogo();
			}
            return instance;
        }
    }

	public override void Open (GameModeMachine m)
	{
		Generator.UI.CreateImmediate("logo", "GameModeCompanyLogo", "ui_logo_norrinix", UICameraOrtho.Instance.transform, new Vector3(0, 0, 1), Quaternion.Euler(90, 0, 0));
		// The mode switch is requested right after the logo is created, inside Open.
		GameModeMachine.Instance.Mode = new GameModeMainMenu(0);
	}

	public override void Close (GameModeMachine m)
	{
		Generator.Objects.ClearAllFromType("GameModeCompanyLogo");
		Generator.UI.ClearAllFromType("GameModeCompanyLogo");
	}

	public override void ManualFixedUpdate (GameModeMachine m)
	{

	}
}
