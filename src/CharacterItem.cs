/*
 * Plays a one-shot frame sequence driven by a TickTimer. StartAnim hides everything and shows
 * frame 0 at once. Each tick advances one frame, and once the index has passed the end the next
 * tick stops the timer, hides all frames and raises the OnFinishedAnim declared here.
 */
using UnityEngine;

public class CharacterItem : BaseItem {

	public new delegate void FinishedAnim();
	public new event FinishedAnim OnFinishedAnim;

	private TickTimer frameRateManager;

	new void Awake()
	{
		frameRateManager = GetComponent<TickTimer>();

		HideAll();
	}

	private void OnEnable()
	{
		frameRateManager.OnTick += FrameRateManager_OnTick;
	}

	private void OnDisable()
	{
		frameRateManager.OnTick -= FrameRateManager_OnTick;
	}

	public void StartAnim(float delay)
	{
		HideAll();

		// initial
		spriteIndex = -1;
		FrameRateManager_OnTick();

		// start framerate animations
		frameRateManager.StartTimer(delay);
	}

	public void Stop()
	{
		// stop framerate animations
		frameRateManager.StopTimer();
	}

	public void HideAll()
	{
		Deactivate();
	}

	public override void IncrementStep ()
	{
		spriteIndex++;
		if(spriteIndex >= sprites.Length)
		{
			FireFinished();
		}
	}

	void FrameRateManager_OnTick()
	{
		// With 3 frames, the ticks show 0, 1 and 2. The next tick moves the index to 3, which
		// ShowSprite ignores, and the tick after that takes the else branch.
		if(spriteIndex < sprites.Length)
		{
			IncrementStep();
			ShowSprite();
		}
		else
		{
			Stop();
			HideAll();
			OnFinishedAnim();
		}
	}
}
