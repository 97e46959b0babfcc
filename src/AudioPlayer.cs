/*
 * Looks up clips by name and plays them through the AudioSource on its own object, gated by the
 * ApplicationManager on that same object.
 */
using UnityEngine;

/// <summary>
/// Plays the named clip once, while sound is enabled.
/// </summary>
public class AudioPlayer : MonoBehaviour {

	public AudioClip[] clips;

	private AudioSource audioSource;
	private ApplicationManager appManager;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		appManager = GetComponent<ApplicationManager>();
	}

	public void PlayAudioAtVolume(string clipName, float volume)
	{
		if(!appManager.IsSoundEnabled)
		{
			return;
		}

		// Every clip with a matching name plays, so duplicate names play together, and a name with
		// no match plays nothing.
		for(int i=0; i<clips.Length; i++)
		{
			if(clips[i].name == clipName)
			{
				audioSource.PlayOneShot(clips[i], volume);
			}
		}
	}
}
