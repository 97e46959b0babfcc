using UnityEngine;

/// <summary>
/// Drops one bag at a time down a random lane, a step each tick. A bag that reaches the bottom over
/// the trolley is caught, any other is dropped; lane i lies over walking spot i+1.
/// </summary>
public class BagManager : MonoBehaviour {

	public delegate void CatchBag(int bagIndex);
	public event CatchBag OnCatchBag;

	public delegate void DropBag(int bagIndex);
	public event DropBag OnDropBag;

	public BagItem[] bags;
	public bool isPaused;

	private TickTimer stepManager;
	private int currentBag;
	// the trolley starts at walking spot 1
	private int playerPosition = 1;

	void Awake()
	{
		stepManager = GetComponent<TickTimer>();
		stepManager.OnTick += StepManager_OnTick;

		for(int i=0; i<bags.Length; i++)
		{
			bags[i].OnFinishedAnim += Bag_OnFinishedAnim;
		}
	}

	public void OnPlayerPositionChanged(int pos)
	{
		playerPosition = pos;
	}

	public void StartAnim(float delay)
	{
		HideAll();

		currentBag = Random.Range(0, bags.Length);
		bags[currentBag].StartAnim();
		stepManager.StartTimer(delay);
	}

	public void HideBag(int index)
	{
		bags[index].Deactivate();
	}

	public void HideAll()
	{
		for(int i=0; i<bags.Length; i++)
		{
			bags[i].Deactivate();
		}
	}

	public void Stop()
	{
		stepManager.StopTimer();
	}

	public void Pause()
	{
		isPaused = true;
		stepManager.StopTimer();
	}

	public void UnPause()
	{
		isPaused = false;
		stepManager.StartTimer();
	}

	void StepManager_OnTick()
	{
		bags[currentBag].IncrementStep();
		bags[currentBag].ShowSprite();
	}

	void Bag_OnFinishedAnim()
	{
		Stop();

		int lane = bags[currentBag].bagIndex;
		if(playerPosition == lane + 1)
		{
			if(OnCatchBag != null)
			{
				OnCatchBag(lane);
			}
		}
		else if(OnDropBag != null)
		{
			OnDropBag(lane);
		}
	}
}
