/*
 * Handles clicks on this object's collider. When PopupMenu reports no open popup, it converts the
 * mouse to world space and toggles the pause popup for x between 3.2 and 4.4. Clicks in the
 * mirrored left band do nothing.
 */
using UnityEngine;

public class TopHandler : MonoBehaviour
{
    GameObject popup;
    PopupMenu popupScript;
    // Start is called before the first frame update
    void Start()
    {
        popup = GameObject.Find("MenuManager");
        popupScript = popup.GetComponent<PopupMenu>();
    }

    private void OnMouseDown()
    {
        if (popupScript.IsAnyPopup())
            return;

        Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
       
      
        
        if (-4.4f < v.x && v.x < -3.2f)
        {
            return;
        }
        else if ( 4.4f > v.x && v.x > 3.2f)
        {
          // popup pause처리
          popupScript.TogglePopupPaused();
          return;
        }

    }
}
