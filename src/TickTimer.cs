using UnityEngine;

/// <summary>
/// Raises OnTick every tickDelaySec of game time once started. It counts in Update, so it stands
/// still while its object is inactive.
/// </summary>
public class TickTimer : MonoBehaviour {

	public delegate void Tick();
	public event Tick OnTick;

	public float tickDelaySec = 1f;

	private bool isRunning;
	private float elapsed;

	public void StartTimer()
	{
		elapsed = 0f;
		isRunning = true;
	}

	public void StartTimer(float delay)
	{
		tickDelaySec = delay;
		StartTimer();
	}

	public void StopTimer()
	{
		isRunning = false;
	}

	void Update()
	{
		if(!isRunning)
		{
			return;
		}

		elapsed += Time.deltaTime;
		if(elapsed >= tickDelaySec)
		{
			elapsed -= tickDelaySec;
			if(OnTick != null)
			{
				OnTick();
			}
		}
	}
}
