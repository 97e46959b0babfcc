using UnityEngine;

/// <summary>
/// The pause menu; its buttons call the public methods.
/// </summary>
public class GamePauseMenu : MonoBehaviour {

	public delegate void Continue();
	public event Continue OnContinue;

	public delegate void MainMenu();
	public event MainMenu OnMainMenu;

	public delegate void Help();
	public event Help OnHelp;

	public void ContinueButton()
	{
		if(OnContinue != null)
		{
			OnContinue();
		}
	}

	public void MainMenuButton()
	{
		if(OnMainMenu != null)
		{
			OnMainMenu();
		}
	}

	public void HelpButton()
	{
		if(OnHelp != null)
		{
			OnHelp();
		}
	}
}
