using UnityEngine;

/// <summary>
/// A chute that carries the thrown bags down to the passenger's level and reports how many.
/// </summary>
public class ChuteManager : MonoBehaviour {

	public delegate void FinishedAnim(int bagCount);
	public event FinishedAnim OnFinishedAnim;

	public CharacterItem chute;
	// the cart on each frame of the chute
	public CartItem[] carts;
	public float frameDelay = 0.2f;

	private int bagCount;

	void OnEnable()
	{
		chute.OnFinishedAnim += Chute_OnFinishedAnim;
	}

	void OnDisable()
	{
		chute.OnFinishedAnim -= Chute_OnFinishedAnim;
	}

	public void StartAnim(int count)
	{
		bagCount = count;
		for(int i=0; i<carts.Length; i++)
		{
			carts[i].UpdateBlocks(count);
		}

		chute.StartAnim(frameDelay);
	}

	public void StopAnim()
	{
		chute.Stop();
	}

	public void HideAll()
	{
		chute.HideAll();
	}

	void Chute_OnFinishedAnim()
	{
		if(OnFinishedAnim != null)
		{
			OnFinishedAnim(bagCount);
		}
	}
}
