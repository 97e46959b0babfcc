using UnityEngine;

/// <summary>
/// Flies the airplane once across its frames.
/// </summary>
public class AirplaneManager : MonoBehaviour {

	public CharacterItem airplane;
	public float frameDelay = 0.3f;

	// the airplane raises its event without a null check, so it keeps a subscriber while enabled
	void OnEnable()
	{
		airplane.OnFinishedAnim += Airplane_OnFinishedAnim;
	}

	void OnDisable()
	{
		airplane.OnFinishedAnim -= Airplane_OnFinishedAnim;
	}

	public void StartAnim()
	{
		airplane.StartAnim(frameDelay);
	}

	public void StopAnim()
	{
		airplane.Stop();
	}

	public void HideAll()
	{
		airplane.HideAll();
	}

	void Airplane_OnFinishedAnim()
	{
		// the flight ends hidden, and nothing follows it
	}
}
