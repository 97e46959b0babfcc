/*
 * Base for items drawn as a row of sprite GameObjects, where spriteIndex picks the one shown.
 * Awake caches each sprite's SpriteRenderer, so subclasses can hide the whole item through its
 * renderers without deactivating any objects. The step methods move the index, ShowSprite displays
 * it, and FireFinished raises OnFinishedAnim for subscribers.
 */
using UnityEngine;

public class BaseItem : MonoBehaviour {

	public delegate void FinishedAnim();
	public event FinishedAnim OnFinishedAnim;

	public GameObject[] sprites;
	protected int spriteIndex;

	[HideInInspector]
	public SpriteRenderer[] spriteRenderers;


	public int GetPosition()
	{
		return spriteIndex;
	}

	public int GetMaxPosition()
	{
		return sprites.Length - 1;
	}

	protected void Awake()
	{
		// store all the sprite renderers
		spriteRenderers = new SpriteRenderer[sprites.Length];
		for(int i=0; i<sprites.Length; i++)
		{
			spriteRenderers[i] = sprites[i].GetComponent<SpriteRenderer>();
		}
	}

	public virtual void ShowFrame(int index)
	{
		// An index outside the array is ignored, so spriteIndex and the display stay unchanged.
		if(index >= 0 && index < sprites.Length)
		{
			spriteIndex = index;
			ShowSprite();
		}
	}

	/// <summary>
	/// Clamps at the last index. BagItem and CharacterItem override this to raise FireFinished
	/// instead.
	/// </summary>
	public virtual void IncrementStep()
	{
		spriteIndex++;
		if(spriteIndex >= sprites.Length)
		{
			spriteIndex = sprites.Length-1;
		}
	}

	public virtual void DecrementStep()
	{
		spriteIndex--;
		if(spriteIndex < 0)
		{
			spriteIndex = 0;
		}
	}

	public virtual void ShowSprite()
	{
		// An index of −1 or one past the end shows nothing and leaves the sprites as they were.
		if(spriteIndex >= 0 && spriteIndex < sprites.Length)
		{
			// hide all
			for(int i=0; i<sprites.Length; i++)
			{
				sprites[i].SetActive(false);
			}
			// show one
			sprites[spriteIndex].SetActive(true);
		}
	}

	public virtual void Deactivate()
	{
		for(int i=0; i<sprites.Length; i++)
		{
			sprites[i].SetActive(false);
		}
	}

	public virtual void EnableRenderers()
	{
		// enable the sprite renderers
		for(int i=0; i<spriteRenderers.Length; i++)
		{
			spriteRenderers[i].enabled = true;
		}
	}

	public virtual void DisableRenderers()
	{
		// disable the sprite renderers
		for(int i=0; i<spriteRenderers.Length; i++)
		{
			spriteRenderers[i].enabled = false;
		}
	}

	public void FireFinished()
	{
		if(OnFinishedAnim != null)
		{
			OnFinishedAnim();
		}
	}
}
