/*
 * Turns a left or right arrow key press into the OnGoLeft or OnGoRight event, checked once each
 * frame in Update.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

	public delegate void GoLeft();
	public event GoLeft OnGoLeft;

	public delegate void GoRight();
	public event GoRight OnGoRight;

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.LeftArrow) && OnGoLeft != null)
		{
			OnGoLeft();
		}

		if(Input.GetKeyDown(KeyCode.RightArrow) && OnGoRight != null)
		{
			OnGoRight();
		}
	}
}
