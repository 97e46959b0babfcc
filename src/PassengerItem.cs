/*
 * Moves a passenger back and forth across its sprite positions on each TickTimer tick, carrying a
 * cart whose blocks show num_of_bags. With 6 sprites the index runs 0, 1, …, 5, 4, …, 0, 1. At
 * either end isLeft flips and the same tick steps away from that end.
 */
using UnityEngine;

public class PassengerItem : BaseItem {

	// cart
	public CartItem[] carts;

	private TickTimer stepManager;
	bool isLeft = true;

	public int num_of_bags;

	protected new void Awake()
	{
		// step
		stepManager = GetComponent<TickTimer>();
	}

	protected void OnEnable()
	{
		stepManager.OnTick += StepManager_OnTick;
	}

	protected void OnDisable()
	{
		stepManager.OnTick -= StepManager_OnTick;
	}

	/// <summary>
	/// spriteIndex is not reset, so the passenger resumes from where it stopped. Only the bag count
	/// is cleared.
	/// </summary>
	public void StartAnim(float animDelay) {

		num_of_bags = 0;
		stepManager.tickDelaySec = animDelay;
		stepManager.StartTimer();
		ShowSprite();
	}

	public void Stop() {

		stepManager.StopTimer();
	}

	void StepManager_OnTick ()
	{
		if(isLeft)
		{
			if(spriteIndex == 0)
			{
				isLeft = false;
				GoRight();
			}
			else
			{
				GoLeft();
			}
		}
		else
		{
			if(spriteIndex == (sprites.Length-1))
			{
				isLeft = true;
				GoLeft();
			}
			else
			{
				GoRight();
			}
		}
	}

	void GoLeft ()
	{
		DecrementStep();
		ShowSprite();
		UpdateCart(num_of_bags);
	}

	void GoRight ()
	{
		IncrementStep();
		ShowSprite();
		UpdateCart(num_of_bags);
	}

	public void UpdateCart(int count)
	{
		num_of_bags = count;

		for(int i=0; i<carts.Length; i++)
		{
			if(carts[i].gameObject.activeInHierarchy)
			{
				carts[i].UpdateBlocks(count);
				break;
			}
		}
	}

	public void HideAll()
	{
		for(int i=0; i<carts.Length; i++)
		{
			carts[i].UpdateBlocks(0);
		}
	}

}
