/*
 * Shows a block's life as one of the brick sprites loaded from Resources.
 */
using UnityEngine;

public class Block : BlockBase {

	Sprite[] bricks;
	SpriteRenderer mySpriteRenderer;

	public override void LoadMyOwnResources() {
		mySpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		bricks = Resources.LoadAll<Sprite>("sprite/bricks");
	}

	public override void SetMyOwnColor() {

		int index;
		// Life below 5 uses sprite 0 and full life uses sprite 10. Otherwise the index is
		// numLife*11/maxNumLife in integer math, so 20 of 40 gives 5. The bricks array must hold
		// at least 11 sprites.
		if( numLife < 5 )
			index = 0;
		else if( numLife == maxNumLife )
			index = 10;
		else
			index = numLife * 11 / maxNumLife;
		mySpriteRenderer.sprite = bricks[index];
	}
}
