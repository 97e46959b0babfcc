using UnityEngine;

/// <summary>
/// Plays one of its drop animations and reports when it ends.
/// </summary>
public class DropBagManager : MonoBehaviour {

	public delegate void FinishedAnim();
	public event FinishedAnim OnFinishedAnim;

	public CharacterItem[] items;
	public float frameDelay = 0.2f;

	// the items raise their event without a null check, so they keep a subscriber while enabled
	void OnEnable()
	{
		for(int i=0; i<items.Length; i++)
		{
			items[i].OnFinishedAnim += Item_OnFinishedAnim;
		}
	}

	void OnDisable()
	{
		for(int i=0; i<items.Length; i++)
		{
			items[i].OnFinishedAnim -= Item_OnFinishedAnim;
		}
	}

	public void StartAnim(int index)
	{
		items[index].StartAnim(frameDelay);
	}

	public void Stop()
	{
		for(int i=0; i<items.Length; i++)
		{
			items[i].Stop();
		}
	}

	public void HideAll()
	{
		for(int i=0; i<items.Length; i++)
		{
			items[i].HideAll();
		}
	}

	void Item_OnFinishedAnim()
	{
		if(OnFinishedAnim != null)
		{
			OnFinishedAnim();
		}
	}
}
