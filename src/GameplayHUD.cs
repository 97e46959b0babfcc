using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Score, best score, lives and the countdown speech, with the pause and sound buttons.
/// </summary>
public class GameplayHUD : MonoBehaviour {

	public delegate void Pause();
	public event Pause OnPause;

	public delegate void ToggleSound();
	public event ToggleSound OnToggleSound;

	public Text score;
	public Text best;
	public Text lives;
	// its parent is the speech bubble
	public Text speech;
	public GameObject soundOn;
	public GameObject soundOff;

	// the pause button does nothing while the tutorial shows
	public bool isTutorial;

	public void UpdateScore(int value)
	{
		score.text = value.ToString();
	}

	public void UpdateHighScore(int value)
	{
		best.text = value.ToString();
	}

	public void UpdateLives(int value)
	{
		lives.text = value.ToString();
	}

	public void SetSound(bool isOn)
	{
		soundOn.SetActive(isOn);
		soundOff.SetActive(!isOn);
	}

	// pause button
	public void PauseButton()
	{
		if(!isTutorial && OnPause != null)
		{
			OnPause();
		}
	}

	// sound button
	public void SoundButton()
	{
		if(OnToggleSound != null)
		{
			OnToggleSound();
		}
	}
}
