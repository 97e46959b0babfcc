/*
 * Moves the player's trolley between walking positions 1 and sprites.Length − 2; sprite 0 and the
 * last sprite are throw poses. Stepping left from 1, or right from the last walking position,
 * plays a throw: the pose is shown, OnPositionChanged fires, then OnThrowLeft or OnThrowRight
 * fires. After throwDelay the trolley steps back to the nearest walking position. A left press at
 * 0 or a right press at the last index does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerItem : BaseItem {

	public delegate void PositionChanged(int pos);
	public event PositionChanged OnPositionChanged;

	public delegate void ThrowLeft();
	public event ThrowLeft OnThrowLeft;

	public delegate void ThrowRight();
	public event ThrowRight OnThrowRight;

	// cart
	public CartItem[] carts;
	public float throwDelay = 0.2f;

	public void Initialise()
	{
		spriteIndex = 1;
		ShowSprite();
	}

	public void GoLeft()
	{
		if(spriteIndex == 1)
		{
			StartCoroutine(StartThrowLeft());
		}
		else if(spriteIndex > 1)
		{
			DecrementStep();
			ShowSprite();
			OnPositionChanged(spriteIndex);
		}
	}

	public void GoRight()
	{
		if(spriteIndex == (sprites.Length-2))
		{
			StartCoroutine(StartThrowRight());
		}
		else if(spriteIndex < (sprites.Length-2))
		{
			IncrementStep();
			ShowSprite();
			OnPositionChanged(spriteIndex);
		}
	}

	IEnumerator StartThrowRight()
	{
		spriteIndex = sprites.Length-1;
		ShowSprite();
		OnPositionChanged(spriteIndex);
		OnThrowRight();

		// duration of throwing
		yield return new WaitForSeconds(throwDelay);

		// a key pressed meanwhile has already stepped back
		if(spriteIndex == sprites.Length-1)
		{
			GoLeft();
		}
	}

	IEnumerator StartThrowLeft()
	{
		spriteIndex = 0;
		ShowSprite();
		OnPositionChanged(spriteIndex);
		OnThrowLeft();

		// duration of throwing
		yield return new WaitForSeconds(throwDelay);

		// A right press during the throw has already moved the trolley back to 1 through GoRight,
		// so it is stepped back only if it still shows the throw pose.
		if(spriteIndex == 0)
		{
			GoRight();
		}
	}

	/// <summary>
	/// Only the first cart whose GameObject is active in the hierarchy is updated.
	/// </summary>
	public void UpdateCart(int count)
	{
		for(int i=0; i<carts.Length; i++)
		{
			if(carts[i].gameObject.activeInHierarchy)
			{
				carts[i].UpdateBlocks(count);
				break;
			}
		}
	}

	public void ClearAll()
	{
		for(int i=0; i<carts.Length; i++)
		{
			carts[i].UpdateBlocks(0);
		}
	}
}
