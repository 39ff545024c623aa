/*
 * Picks this block's sprite from the "sprite/tri1" sheet by remaining life. Below 5 life it uses
 * index 0 and at full life index 10; otherwise numLife * 11 / maxNumLife, so 7 of 20 gives 3.
 */
using UnityEngine;

public class Tri1 : BlockBase
{
    Sprite[] bricks;
    SpriteRenderer mySpriteRenderer;
    public override void LoadMyOwnResources()
    {
        mySpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        bricks = Resources.LoadAll<Sprite>("sprite/tri1");
    }
    public override void SetMyOwnColor()
    {
        var i = 0;

        if (numLife < 5)
            i = 0;
        else if (numLife == maxNumLife)
            i = 10;
        else
            i = numLife * 11 / maxNumLife;

        mySpriteRenderer.sprite = bricks[i];
    }
}
