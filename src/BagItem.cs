/*
 * A bag animation in which spriteIndex −1 means not yet shown. The first IncrementStep turns the
 * renderers on, and stepping past the last sprite raises FireFinished without clamping the index.
 */
using UnityEngine;
using UnityEngine.UI;

public class BagItem : BaseItem {

	public int bagIndex = 0;

	private new void Awake()
	{
		base.Awake();
		Deactivate();
	}

	public override void IncrementStep ()
	{
		if(spriteIndex == -1)
		{
			EnableRenderers();
		}

		spriteIndex++;
		if(spriteIndex >= sprites.Length)
		{
			FireFinished();
		}
	}

	public override void Deactivate ()
	{
		spriteIndex = -1;
		for(int i=0; i<sprites.Length; i++)
		{
			sprites[i].SetActive(false);
		}
	}

	public void StartAnim()
	{
		gameObject.SetActive(true);
		DisableRenderers();
		spriteIndex = -1;
	}
}
