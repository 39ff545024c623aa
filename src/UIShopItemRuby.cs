/*
 * Holds a shop item's ruby amount and price; UIShop reads the amount when the item is clicked.
 */
using UnityEngine;

public class UIShopItemRuby : MonoBehaviour
{
    public int RubyCount;
    public int RubyPrice;

    public int GetRubyCount()
    {
        return RubyCount;
    }

    public int GetRubyPrice()
    {
        return RubyPrice;
    }
}
