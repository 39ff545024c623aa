/*
 * Message popup that shows whatever text LobbyManager passes in before activating it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour
{
    public Text		TextMessage;

    public void SetPopupMessage(string strMessage)
    {
		TextMessage.text = strMessage;
	}
}
