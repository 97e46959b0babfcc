using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the tutorial pages one after another, then hides itself.
/// </summary>
public class TutorialManager : MonoBehaviour {

	public GameObject[] pages;
	public float pageDelay = 3f;

	public IEnumerator StartTutorial()
	{
		for(int i=0; i<pages.Length; i++)
		{
			// show only page i
			for(int j=0; j<pages.Length; j++)
			{
				pages[j].SetActive(j == i);
			}
			yield return new WaitForSeconds(pageDelay);
		}

		gameObject.SetActive(false);
	}
}
