/*
 * Runs the lobby scene. Start shows the policy panel until the player agrees, sizes the stage list
 * at five stages per row and shifts its viewport to suit the screen's aspect ratio. It also loads
 * the ruby count into the label and the shop, hides the popups, scales the drag threshold to the
 * screen's DPI and finds the SharedData object. One frame later a coroutine scrolls to the
 * player's progress and totals the stars. The Escape key and the button handlers open and close
 * the popups and move the banner ad from bottom to top while a popup is open. Picking a stage or
 * agreeing to the policy stores the stage in SharedData and loads the Game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds a width:height pair reduced by their greatest common divisor, as built by CalcScreenRate.
/// </summary>
public class ScreenRate
{
    public int widthRate;
    public int heightRate;
}

public class LobbyManager : MonoBehaviour
{
    public EventSystem                  EventSystem;
    public Mosframe.DynamicVScrollView  ScrollView;
    public UIShop                       Shop;
    public GameObject                   QuitPopup;
    public Popup                        Popup;
    public Button                       ButtonQuitGame;
    public Text                         TextRubyCount;
    public Text                         TextStarCount;
    public Image                        ImageSound;
    public Sprite                       SpriteSoundOn;
    public Sprite                       SpriteSoundOff;
    public RectTransform                RectViewport;
    public RectTransform            RectContent;


    public Mosframe.DynamicVScrollView _levelScrollView = null;
    public GameObject Policy;

    // 공유데이터 오브젝트
    GameObject sharedData;

    // 공유데이터
    SharedData SharedDataScript;

    private int RubyCount = 0;

    private float InchToCm = 2.54f;
    private float DragThresholdCm = 0.5f; 
    // Start is called before the first frame update
    void Start()
    {
        // A missing or zero GOSPOLICY means the player has not agreed yet. OnClickConfirmPolicy
        // stores 1, which hides the panel on later visits.
        if (PlayerPrefs.GetInt("GOSPOLICY", 0) == 0)
        {
            Policy.SetActive(true);
            TORREREN_AppHelper.Instance.FB_LogEvent("Click_AgreePolicy");
        }
        else
        {
            Policy.SetActive(false);
        }

        // Each scroll row is one group of five stages. Integer division drops any remainder, so
        // 200 stages give 40 rows and 203 also give 40.
        ScrollView.totalItemCount = DataManager.Instance.StageCount / 5;
        ModifyScrollViewByScreenRate();

        //////////////////////////////////////////////////////
        // Ruby //////////////////////////////////////////////
        RubyCount = PlayerPrefs.GetInt("Ruby");
        TextRubyCount.text = string.Format("{0}", RubyCount);
        if (null != Shop)
        {
            // On screens shorter than 1280 pixels the shop is squashed to 70% height.
            if (Screen.height < 1280)
            {
                Shop.gameObject.transform.localScale = new Vector3(1, 0.7f, 1);
            }
            Shop.SetRubyCount(RubyCount);
            // Each shop purchase calls AddRuby, which keeps the lobby label and the saved "Ruby"
            // value in step with the shop.
            Shop.SetCallback(AddRuby);
            Shop.gameObject.SetActive(false);
        }

        ////////////////////////////////////////////////////////
        // Quit Ok / Cancel Popup //////////////////////////////
        if (null != QuitPopup)
        {
            QuitPopup.SetActive(false);
        }

        ////////////////////////////////////////////////////////
        // Popup ///////////////////////////////////////////////
        if (null != Popup)
        {
            Popup.gameObject.SetActive(false);
        }

        // Converts half a centimetre into pixels. At 320 dpi this is 0.5 * 320 / 2.54 = 62.99,
        // truncated to 62. When Screen.dpi reports 0 the threshold becomes 0.
        EventSystem.pixelDragThreshold = (int)(DragThresholdCm * Screen.dpi / InchToCm);

        // The object is found by name. SharedDataScript must be set here before RefreshScroll,
        // ClickStage or OnClickConfirmPolicy use it.
        sharedData = GameObject.Find("SharedData");
        SharedDataScript = sharedData.GetComponent<SharedData>();

        CheckSoundOption();

        StartCoroutine(RefreshScroll());
        // The analytics event is logged only while DataManager still flags this as the first lobby
        // entry. The flag is then cleared.
        if (DataManager.Instance.IsEnterLobbyFirst())
        {
            DataManager.Instance.SetEnterLobbyFirst(false);
            TORREREN_AppHelper.Instance.FB_LogEvent("Lobby_in");
        }
    }

    IEnumerator RefreshScroll()
    {
        // Yielding once defers the scroll and the star count until after every object's Start has
        // run.
        yield return null;

        // GetLast() + 1 is the next stage to play. With last stage 23 this passes 24, which
        // MoveScroll turns into row 24 / 5 - 2 = 2.
        MoveScroll(SharedDataScript.GetLast() + 1, 0);

        int lastStage = SharedDataScript.GetLast();
        int totalStarCount = 0;

        // Stages are numbered from 1, matching SharedData's stage-1 indexing. Stars are summed
        // only up to the furthest stage reached.
        for (int i = 1; i <= lastStage; i++)
        {
            int numStar = 0;
            SharedDataScript.GetScore(i, ref numStar);
            totalStarCount += numStar;
        }

        TextStarCount.text = string.Format("{0}", totalStarCount);
        // EnterLobby counts visits up to 2. The first visit stores 1, and the second stores 2 and
        // logs the furthest stage. Later visits do nothing.
        if (PlayerPrefs.GetInt("EnterLobby", 0) == 0)
        {
            PlayerPrefs.SetInt("EnterLobby", 1);
        }
        else if (PlayerPrefs.GetInt("EnterLobby") == 1)
        {
            PlayerPrefs.SetInt("EnterLobby", 2);
            TORREREN_AppHelper.Instance.FB_LogEvent("EnterLobby", "homeCount", SharedDataScript.GetLast());
        }

        // While the policy panel is open the banners are left as they are.
        if (!Policy.activeSelf)
        {
            DataManager.Instance.HideBannerAdsTop();
            DataManager.Instance.ShowBannerAdsBottom();
        }
    }

    public void CheckSoundOption()
    {
        // A missing key means first run. Sound defaults to on, and the default is saved.
        if (!PlayerPrefs.HasKey("SoundOption"))
        {
            PlayerPrefs.SetInt("SoundOption", 1);
            ImageSound.sprite = SpriteSoundOn;
            AudioManager.Instance.SetSoundOption(true); // sound on
        }
        else
        {
            int nOption = PlayerPrefs.GetInt("SoundOption");
            if (nOption == 0)
            {
                ImageSound.sprite = SpriteSoundOff;
                AudioManager.Instance.SetSoundOption(false);
            }
            else
            {
                ImageSound.sprite = SpriteSoundOn;
                AudioManager.Instance.SetSoundOption(true);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Escape closes the top layer first. The policy panel blocks it entirely; otherwise it
        // closes the message popup, then the shop. With neither open it toggles the quit popup,
        // moving the banner ad to the top while the popup shows.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Policy.activeSelf) return;
            if (Popup.gameObject.activeSelf)
            {
                this.Popup.gameObject.SetActive(false);
            }
            else if (Shop.gameObject.activeSelf)
            {
                Shop.gameObject.SetActive(false);
            }
            else if (!QuitPopup.activeSelf)
            {
                QuitPopup.SetActive(true);
                DataManager.Instance.HideBannerAdsBottom();
                DataManager.Instance.ShowBannerAdsTop();
            }
            else
            {
                QuitPopup.SetActive(false);
                DataManager.Instance.HideBannerAdsTop();
                DataManager.Instance.ShowBannerAdsBottom();
            }
        }
    }


    /// <summary>
    /// A clicked object without a StageSlot still plays the sound and logs Lobby_Close, but no
    /// scene change happens.
    /// </summary>
    public void ClickStage(GameObject theObj)
    {
        AudioManager.Instance.PlayFX("button");

        TORREREN_AppHelper.Instance.FB_LogEvent("Lobby_Close");
        StageSlot slot = theObj.GetComponent<StageSlot>();
        if (null != slot)
        {
            int number = slot.GetStageNumber();
            SharedDataScript.setStageNum(number);
            DataManager.Instance.HideBannerAdsBottom();
            SceneManager.LoadScene("Game");
        }
    }


    public void ClickStageNum(string theObj)
    {
    }

    public void OnClickPlusJewel()
    {
        AudioManager.Instance.PlayFX("button");
        if (null != Shop)
        {
            Shop.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the shared message popup with fixed text and moves the banner ad to the top.
    /// OnClickPopupOK moves it back.
    /// </summary>
    public void OnClickAds()
    {
        AudioManager.Instance.PlayFX("button");
        if (null != Popup)
        {
            DataManager.Instance.HideBannerAdsBottom();
            DataManager.Instance.ShowBannerAdsTop();
            Popup.SetPopupMessage("No Ads");
            Popup.gameObject.SetActive(true);
        }
    }

    public void OnClickShop()
    {
        AudioManager.Instance.PlayFX("button");
        if (null != Shop)
        {
            Shop.gameObject.SetActive(true);
        }
    }

    public void OnClickSelectBall()
    {
        AudioManager.Instance.PlayFX("button");
    }

    public void OnClickClassic()
    {
        AudioManager.Instance.PlayFX("button");
    }

    public void OnClickMulti()
    {
        AudioManager.Instance.PlayFX("button");
    }

    public void OnClick100Ball()
    {
        AudioManager.Instance.PlayFX("button");
    }

    public void OnClickQuitButton()
    {
        AudioManager.Instance.PlayFX("button");
        if (null != QuitPopup)
        {
            QuitPopup.SetActive(true);
            DataManager.Instance.HideBannerAdsBottom();
            DataManager.Instance.ShowBannerAdsTop();
        }
    }

    public void OnClickQuitPopupYes()
    {
        AudioManager.Instance.PlayFX("button");
        TORREREN_AppHelper.Instance.FB_LogEvent("AppClose");
        // The quit itself happens one second later in CoOnClickQuitPopupYes.
        StartCoroutine(CoOnClickQuitPopupYes());
       
    }

    IEnumerator CoOnClickQuitPopupYes()
    {
        yield return new WaitForSeconds(1.0f);
        Application.Quit();
    }



    public void OnClickQuitPopupNo()
    {
        AudioManager.Instance.PlayFX("button");
        if (null != QuitPopup)
        {
            QuitPopup.SetActive(false);
            DataManager.Instance.HideBannerAdsTop();
            DataManager.Instance.ShowBannerAdsBottom();
        }
    }

    public void OnClickSound()
    {
        // The new state is decided from AudioManager's current setting, not from PlayerPrefs. The
        // saved value is then rewritten to match.
        if (AudioManager.Instance.GetSoundOption())
        {
            AudioManager.Instance.SetSoundOption(false);
            ImageSound.sprite = SpriteSoundOff;
            PlayerPrefs.SetInt("SoundOption", 0);
            TORREREN_AppHelper.Instance.FB_LogEvent("Lobby_sound", "Sound", "X");
        }
        else
        {
            AudioManager.Instance.SetSoundOption(true);
            ImageSound.sprite = SpriteSoundOn;
            PlayerPrefs.SetInt("SoundOption", 1);
            TORREREN_AppHelper.Instance.FB_LogEvent("Lobby_sound", "Sound", "O");
        }

        AudioManager.Instance.PlayFX("button");
    }

    public void OnClickPopupOK()
    {
        AudioManager.Instance.PlayFX("button");
        if (null != Popup)
        {
            Popup.gameObject.SetActive(false);
            DataManager.Instance.HideBannerAdsTop();
            DataManager.Instance.ShowBannerAdsBottom();
        }
    }

    /// <summary>
    /// Adds to the in-memory count, then shows and saves the total. The count passed in is added
    /// unchecked, with no clamp.
    /// </summary>
    public void AddRuby(int count)
    {
        RubyCount += count;
        TextRubyCount.text = string.Format("{0}", RubyCount);
        PlayerPrefs.SetInt("Ruby", RubyCount);
    }

    /// <summary>
    /// When nPage is 0, clearStage is a stage number and the view scrolls two rows before that
    /// stage's row. Otherwise nPage is a stage number and the view scrolls to its row. Without an
    /// assigned _levelScrollView nothing happens.
    /// </summary>
    public void MoveScroll(int clearStage, int nPage)
    {
        if (!_levelScrollView)
            return;

        _levelScrollView.GetComponent<Mosframe.DynamicVScrollView>().InitPostion();

        if (nPage == 0)
        {
            // Example: clearStage 8 gives row 1, minus 2 gives -1, clamped to row 0.
            clearStage = clearStage / 5; // one page is five stage
            clearStage -= 2; // two pages back
            if (clearStage <= 0)
                clearStage = 0;
            _levelScrollView.GetComponent<Mosframe.DynamicVScrollView>().SrollToCell(clearStage, 1000f);
        }
        else
        {
            // Example: nPage 12 gives row 2.
            nPage = nPage / 5; // one page is five stage
            _levelScrollView.GetComponent<Mosframe.DynamicVScrollView>().SrollToCell(nPage, 1000f);
        }

    }

    public void ModifyScrollViewByScreenRate()
    {
        // The pair comes from the raw Screen size, so in landscape it is reversed (for example
        // 4:3) and no branch below matches.
        ScreenRate rate = CalcScreenRate();

        // The first matching ratio wins, and unlisted ratios such as 9:16 leave the viewport
        // unchanged. Each branch moves the viewport by half the height change: shorter screens
        // shrink it and taller screens grow it.
        if (rate.widthRate == 3 && rate.heightRate == 4)
        {
            RectViewport.localPosition += new Vector3(0.0f, 150.0f, 0.0f);
            RectViewport.sizeDelta = new Vector2(RectViewport.sizeDelta.x, RectViewport.sizeDelta.y - 300.0f);
        }
        else if (rate.widthRate == 2 && rate.heightRate == 3)
        {
            RectViewport.localPosition += new Vector3(0.0f, 100.0f, 0.0f);
            RectViewport.sizeDelta = new Vector2(RectViewport.sizeDelta.x, RectViewport.sizeDelta.y - 200.0f);
        }
        else if ((rate.widthRate == 10 && rate.heightRate == 16) || (rate.widthRate == 5 && rate.heightRate == 8))
        {
            RectViewport.localPosition += new Vector3(0.0f, 60.0f, 0.0f);
            RectViewport.sizeDelta = new Vector2(RectViewport.sizeDelta.x, RectViewport.sizeDelta.y - 120.0f);
        }
        else if ((rate.widthRate == 9 && rate.heightRate == 20) || (rate.widthRate == 375 && rate.heightRate == 812) || (Screen.width == 1125 && Screen.height == 2436))
        {
            RectViewport.localPosition += new Vector3(0.0f, -140.0f, 0.0f);
            RectViewport.sizeDelta = new Vector2(RectViewport.sizeDelta.x, RectViewport.sizeDelta.y + 280.0f);
        }
        else if ((rate.widthRate == 3 && rate.heightRate == 5) || (rate.widthRate == 6 && rate.heightRate == 10))
        {
            RectViewport.localPosition += new Vector3(0.0f, 35.0f, 0.0f);
            RectViewport.sizeDelta = new Vector2(RectViewport.sizeDelta.x, RectViewport.sizeDelta.y - 70.0f);
        }
        else if ((rate.widthRate == 1 && rate.heightRate == 2) || (rate.widthRate == 9 && rate.heightRate == 18))
        {
            RectViewport.localPosition += new Vector3(0.0f, -85.0f, 0.0f);
            RectViewport.sizeDelta = new Vector2(RectViewport.sizeDelta.x, RectViewport.sizeDelta.y + 170.0f);
        }
        else if ((rate.widthRate == 18 && rate.heightRate == 37) || (rate.widthRate == 9 && rate.heightRate == 19))
        {
            RectViewport.localPosition += new Vector3(0.0f, -100.0f, 0.0f);
            RectViewport.sizeDelta = new Vector2(RectViewport.sizeDelta.x, RectViewport.sizeDelta.y + 200.0f);
        }
    }
    /// <summary>
    /// Finds the greatest common divisor with Euclid's algorithm. For 1080x1920 the remainders run
    /// 1080, 840, 240, 120, 0, giving a gcd of 120. The screen is returned as 9:16.
    /// </summary>
    public ScreenRate CalcScreenRate()
    {
        var deviceWidth = Screen.width;
        var deviceHeight = Screen.height;

        int width = 0;
        int height = 0;
        // The smaller side goes first here, but only the gcd depends on these values. The result
        // divides the original width and height.
        if (deviceWidth < deviceHeight)
        {
            width = deviceWidth;
            height = deviceHeight;
        }
        else
        {
            width = deviceHeight;
            height = deviceWidth;
        }

        int n = 0;
        while ((width % height) != 0)
        {
            n = width % height;
            width = height;
            height = n;
        }

        int gcd = height;

        return new ScreenRate()
        {
            widthRate = deviceWidth / gcd,
            heightRate = deviceHeight / gcd
        };
    }

    public void OnClickPrivacyPolicy()
    {
       
        Application.OpenURL("http://policy.example/privacy");
    }

    public void OnClickEULA()
    {

        Application.OpenURL("http://policy.example/eula");
       
    }

    /// <summary>
    /// Saves the policy agreement, marks this as the first play and sends the player straight into
    /// stage 1.
    /// </summary>
    public void OnClickConfirmPolicy()
    {
        AudioManager.Instance.PlayFX("button");
        PlayerPrefs.SetInt("GOSPOLICY", 1);
        DataManager.Instance.HideBannerAdsBottom();
        TORREREN_AppHelper.Instance.FB_LogEvent("Click_AgreePolicy_click");
        TORREREN_AppHelper.Instance.FB_LogEvent("FirstStagePlay");

        TORREREN_AppHelper.Instance.FB_LogEvent("Lobby_Close");
        SharedDataScript.setStageNum(1);
        SharedDataScript.setFirstPlay(true);
        SceneManager.LoadScene("Game");
    }


}
