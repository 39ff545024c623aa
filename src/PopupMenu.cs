/*
 * Drives the in-stage popups: the pause menu, the restart/quit confirmation, the stage clear and
 * fail results, and the sound toggle. Start hides every panel and finds the shooter and stage
 * manager by scene object name, so objects named "Shooter" and "StageManager" must exist when it
 * runs. The pause state lives in a static flag that is flipped here and passed on to the shooter
 * and the stage manager. Restart and quit run either straight from the Do* button handlers or
 * through the yes/no panel, whose mode field decides what Yes does. Result panels appear 1.2
 * seconds after they are requested.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class PopupMenu : MonoBehaviour
{
    private GameObject bShooter;
    private BallShooter bShooterScript;
    private GameObject stageMgr;
    private StageManager stageMgrScript;

    public Text textStageClear;
    public Text textStageFail;
    public Text textYesNo;
    /// <summary>
    /// Static, so it is shared by every instance and readable from other classes; Start and
    /// RestartGame reset it to false.
    /// </summary>
    public static bool isPaused;
    public GameObject popUpPaused;
    public GameObject resultClear;
    public GameObject resultFail;

    public GameObject popUpYesNo;

    public Image ImageSound;
    public Sprite SpriteSoundOn;
    public Sprite SpriteSoundOff;

    int NumStarOn;
    /// <summary>
    /// Set by ShowStageClear and read by ActiveStageClear to decide how many stars animate.
    /// </summary>
    int NumStarEffect;
    GameObject resultStars;
    GameObject resultStarObj01;
    GameObject resultStarObj02;
    GameObject resultStarObj03;
    /// <summary>
    /// YesClicked treats every value other than 1 as quit, including the default 0 before either
    /// Ask method has run.
    /// </summary>
    int popUpYesNoMode; // 1:restart, 2:quit

    void Start()
    {
        isPaused = false;
        popUpPaused.SetActive(false);
        resultClear.SetActive(false);
        resultFail.SetActive(false);
        popUpYesNo.SetActive(false);

        // star object
        resultStars = resultClear.transform.GetChild(5).gameObject;
        resultStarObj01 = resultStars.transform.GetChild(6).gameObject;
        resultStarObj02 = resultStars.transform.GetChild(7).gameObject;
        resultStarObj03 = resultStars.transform.GetChild(8).gameObject;

        bShooter = GameObject.Find("Shooter");
        bShooterScript = bShooter.GetComponent<BallShooter>();

        stageMgr = GameObject.Find("StageManager");
        stageMgrScript = stageMgr.GetComponent<StageManager>();

        InitSoundPopup();
    }

    public void TogglePopupPaused()
    {
        AudioManager.Instance.PlayFX("button");

        // The flag is flipped first so that the panel, the shooter and the stage manager all
        // receive the same new state.
        isPaused = !isPaused;
        popUpPaused.SetActive(isPaused);

        bShooterScript.PausingBalls(isPaused);

        stageMgrScript.CurrStatus_Paused(isPaused);

        // Ball tracking is turned off while paused and turned back on when resuming.
        if (isPaused)
        {
            GOS_AppHelper.Instance.FB_LogEvent("Click_Stage_Options");

            bShooterScript.DisableBallTrack();
        }
        else
        {
            bShooterScript.EnableBallTrack();
        }
    }

    public void AskRestartGame()
    {
        GOS_AppHelper.Instance.FB_LogEvent("Stage_Options_Retry");
        // Only installs younger than three days log the extra event, e.g. 1 day gives
        // "D1_Stage_Options_Retry" with the selected stage.
        if (stageMgrScript.GetPassedDaysSinceInstall() < 3)
        {
            GOS_AppHelper.Instance.FB_LogEvent("D" + stageMgrScript.GetPassedDaysSinceInstall() + "_Stage_Options_Retry", 
                "Stage count", stageMgrScript.GetSelectedStage());
        }

        AudioManager.Instance.PlayFX("button");

        textYesNo.text = "Do you want to forfeit and restart the game?";
        popUpYesNoMode = 1;
        popUpYesNo.SetActive(true);
    }

    public void AskQuitGame()
    {
        GOS_AppHelper.Instance.FB_LogEvent("Stage_Options_Exit");
        if (stageMgrScript.GetPassedDaysSinceInstall() < 3)
        {
            GOS_AppHelper.Instance.FB_LogEvent("D" + stageMgrScript.GetPassedDaysSinceInstall() + "_Stage_Options_Exit",
                "Stage count", stageMgrScript.GetSelectedStage());
        }

        AudioManager.Instance.PlayFX("button");

        textYesNo.text = "Do you want to forfeit the game?";
        popUpYesNoMode = 2;
        popUpYesNo.SetActive(true);
    }

    public void YesClicked()
    {
        AudioManager.Instance.PlayFX("button");
        // The interstitial is requested before either action, so it is shown for both restart and
        // quit.
        DataManager.Instance.ShowInterstitialAds();

        if (popUpYesNoMode == 1)
        {
            RestartGame();
        }
        else
        {
            QuitGame();
        }
    }

    public void NoClicked()
    {
        AudioManager.Instance.PlayFX("button");
        popUpYesNo.SetActive(false);
    }

    public void DoRestartGame()   // called by Button in the scene
    {
        // The key is shared with DoQuitGame, so only the first end-of-stage choice ever made,
        // retry or menu, logs this event.
        if (PlayerPrefs.GetInt("FirstPlayEndSelect", 0) == 0)
        {
            PlayerPrefs.SetInt("FirstPlayEndSelect", 1);
            GOS_AppHelper.Instance.FB_LogEvent("FirstPlayClearMenu", "menu select", "retry");
        }

        GOS_AppHelper.Instance.FB_LogEvent("StageMoveRetry");
        if (stageMgrScript.GetPassedDaysSinceInstall() < 3)
        {
            GOS_AppHelper.Instance.FB_LogEvent("D" + stageMgrScript.GetPassedDaysSinceInstall() + "_StageMoveRetry",
                "Stage count", stageMgrScript.GetSelectedStage());
        }

        AudioManager.Instance.PlayFX("button");
        RestartGame();
    }

    void RestartGame()
    {
        popUpYesNo.SetActive(false);

        // Paused balls are cleared only when the game was paused, which is when this runs from the
        // pause menu.
        if (isPaused)       // when popup shown
        {
            bShooterScript.ClearPausingBalls();
        }

        AudioManager.Instance.PlayFX("button");
        // Resetting the flag keeps the next TogglePopupPaused call starting from unpaused and
        // stops IsAnyPopup from reporting a popup that is gone.
        isPaused = false;   // need to set false. 
        popUpPaused.SetActive(false);
        resultFail.SetActive(false);

        // The shooter restarts before the stage manager.
        bShooterScript.Restart();
        stageMgrScript.Restart();
    }

    public void DoQuitGame()  // called by Button in the scene
    {
        if (PlayerPrefs.GetInt("FirstPlayEndSelect", 0) == 0)
        {
            PlayerPrefs.SetInt("FirstPlayEndSelect", 1);
            GOS_AppHelper.Instance.FB_LogEvent("FirstPlayClearMenu", "menu select", "menu");
        }

        GOS_AppHelper.Instance.FB_LogEvent("StageMoveMenu");
        if (stageMgrScript.GetPassedDaysSinceInstall() < 3)
        {
            GOS_AppHelper.Instance.FB_LogEvent("D" + stageMgrScript.GetPassedDaysSinceInstall() + "_StageMoveMenu",
                "Stage count", stageMgrScript.GetSelectedStage());
        }

        AudioManager.Instance.PlayFX("button");
        QuitGame();
    }
    void QuitGame()
    {
        popUpYesNo.SetActive(false);
        // The stage manager ends play before the Lobby scene replaces this one.
        stageMgrScript.QuitPlay();
        SceneManager.LoadScene("Lobby");
    }

    public void ChangeSoundState()
    {
        // The option is flipped first, so the sprite and the logged "O"/"X" reflect the new state.
        AudioManager.Instance.ProcessSoundOption();
        AudioManager.Instance.PlayFX("button");
        
        if (AudioManager.Instance.GetSoundOption())
        {
            ImageSound.sprite = SpriteSoundOn;
            GOS_AppHelper.Instance.FB_LogEvent("stage_sound", "Sound", "O");
        }
        else
        {
            ImageSound.sprite = SpriteSoundOff;
            GOS_AppHelper.Instance.FB_LogEvent("stage_sound", "Sound", "X");
        }
    }

    /// <summary>
    /// Star 1 always shows, star 2 shows when NumStarEffect &gt; 1 and star 3 when &gt; 2, each 0.2
    /// s apart; with 3 stars they appear at 1.2, 1.4 and 1.6 s, then the clear sound plays.
    /// </summary>
    IEnumerator ActiveStageClear()
    {
        yield return new WaitForSeconds(1.2f);

        resultClear.SetActive(true);  
        Spine.Unity.SkeletonGraphic skeletonGraphic;

        skeletonGraphic = resultStarObj01.GetComponent<Spine.Unity.SkeletonGraphic>();
        resultStarObj01.SetActive(true);
        // A star without a SkeletonGraphic is still activated, just without the animation.
        if (skeletonGraphic != null)
        {
            skeletonGraphic.AnimationState.SetAnimation(0, "star", false);
        }

        if (NumStarEffect > 1)
        {
            yield return new WaitForSeconds(0.2f);     // delay time
            skeletonGraphic = resultStarObj02.GetComponent<Spine.Unity.SkeletonGraphic>();
            resultStarObj02.SetActive(true);
            if (skeletonGraphic != null)
            {
                skeletonGraphic.AnimationState.SetAnimation(0, "star", false);
            }
        }

        if (NumStarEffect > 2)
        {
            yield return new WaitForSeconds(0.2f);     // delay time
            skeletonGraphic = resultStarObj03.GetComponent<Spine.Unity.SkeletonGraphic>();
            resultStarObj03.SetActive(true);
            if (skeletonGraphic != null)
            {
                skeletonGraphic.AnimationState.SetAnimation(0, "star", false);
            }
        }

        if (AudioManager.Instance.GetSoundOption())
        {
            stageMgrScript.PlayResultClearSound();
        }
    }

    /// <summary>
    /// Only stars 2 and 3 are hidden here; star 1 is activated again on every clear.
    /// </summary>
    public void DeactiveStageClear()
    {
        resultClear.SetActive(false);
        resultStarObj02.SetActive(false);
        resultStarObj03.SetActive(false);
    }

    void ActiveStageFail()
    {
        resultFail.SetActive(true);
        if (AudioManager.Instance.GetSoundOption())
        {
            stageMgrScript.PlayResultFailSound();
        }
    }

    public void ShowStageClear(int stage, int numstar)
    {
        textStageClear.text = "STAGE - " + stage;
        NumStarEffect = numstar;

        StartCoroutine(ActiveStageClear());
    }

    public void ShowStageFail(int stage)
    {
        textStageFail.text = "STAGE - " + stage;
        // Invoke uses the method name as a string, so renaming ActiveStageFail means changing this
        // string too.
        Invoke("ActiveStageFail", 1.2f);
    }

    /// <summary>
    /// Public so other code can bring the icon back in line with the current sound option.
    /// </summary>
    public void InitSoundPopup()
    {
        if (AudioManager.Instance.GetSoundOption())
        {
            ImageSound.sprite = SpriteSoundOn;
        }
        else
        {
            ImageSound.sprite = SpriteSoundOff;
        }
    }

    public bool IsAnyPopup()
    {
        // Uses the pause flag rather than the pause panel, and does not count the yes/no panel.
        return isPaused || resultClear.activeSelf || resultFail.activeSelf;
    }
}
