using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Settings kept in PlayerPrefs, and scene switching. Lives on the persistent AppManager object.
/// </summary>
public class ApplicationManager : MonoBehaviour {

	public bool IsSoundEnabled
	{
		get { return PlayerPrefs.GetInt("Sound", 1) == 1; }
	}

	public int DifficultyLevel
	{
		get { return PlayerPrefs.GetInt("Difficulty", 0); }
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public int GetBestScore()
	{
		return PlayerPrefs.GetInt("BestScore", 0);
	}

	public void SetNewScore(int score)
	{
		// only a better score is kept
		if(score > GetBestScore())
		{
			Store("BestScore", score);
		}
	}

	public void ToggleSound()
	{
		Store("Sound", IsSoundEnabled ? 0 : 1);
	}

	// on until the first play has shown it
	public bool IsTutorialOn()
	{
		return PlayerPrefs.GetInt("Tutorial", 1) == 1;
	}

	public void SetTutorial(bool isOn)
	{
		Store("Tutorial", isOn ? 1 : 0);
	}

	public void SetDifficultyLevel(int level)
	{
		Store("Difficulty", level);
	}

	public IEnumerator SwitchLevel(string load, string unload)
	{
		// this runs on an object of the scene being left, so the unload comes last
		yield return SceneManager.LoadSceneAsync(load, LoadSceneMode.Additive);
		yield return SceneManager.UnloadSceneAsync(unload);
	}

	void Store(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}
}
