/*
 * Shows a gauge of blocks: UpdateBlocks(count) turns on the first count blocks, so count 2 shows
 * blocks 0 and 1.
 */
using UnityEngine;

public class CartItem : MonoBehaviour {

	public GameObject[] blocks;
	
	void Awake () {
		HideAll();
	}

	public void HideAll()
	{
		for(int i=0; i<blocks.Length; i++)
		{
			blocks[i].SetActive(false);
		}
	}

	public void UpdateBlocks(int count)
	{
		for(int i=0; i<blocks.Length; i++)
		{
			if(count > i)
			{
				blocks[i].SetActive(true);
			}
			else
			{
				blocks[i].SetActive(false);
			}
		}
	}
}
