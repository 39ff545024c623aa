/*
 * Ruby shop panel. It shows a ruby count and passes each bought amount to a callback, which
 * LobbyManager sets to its AddRuby. The shop never writes PlayerPrefs itself; saving is left to
 * the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShop : MonoBehaviour
{
    public Text         TextRubyCount;
    private int         RubyCount;
    private System.Action<int> Callback;

    public void SetRubyCount( int count )
    {
        RubyCount = count;
        TextRubyCount.text = string.Format("{0}", RubyCount);
    }

    public void AddRubyCount( int count )
    {
        RubyCount += count;
        TextRubyCount.text = string.Format("{0}", RubyCount);
    }

    public void SetCallback( System.Action<int> callback )
    {
        Callback = callback;
    }

    public void OnClickItemRuby( GameObject obj )
    {
        AudioManager.Instance.PlayFX("button");
        // The count is reloaded from the saved value before adding. With 30 saved and a 50-ruby
        // item, the shop shows 80 and the callback adds 50 for the lobby to save.
        RubyCount = PlayerPrefs.GetInt("Ruby");
        UIShopItemRuby item = obj.GetComponent<UIShopItemRuby>();
        if( null != item )
        {
            int count = item.GetRubyCount();
            AddRubyCount( count );
            
            if( null != Callback )
            {
                Callback( count );
            }
        }
    }

    public void OnClickExit()
    {
        AudioManager.Instance.PlayFX("button");
        RubyCount = PlayerPrefs.GetInt("Ruby");
        gameObject.SetActive(false);
    }
}
