/*
 * Shows the intro logo and moves to the lobby, stepping one IntroStep state per frame from Update.
 * The logo fades in over about one second, holds for half a second, then waits until a SharedData
 * component exists in the scene. Once it does, the helper and shared data are initialised, the
 * logo fades out and the Lobby scene loads. Start looks up SharedData and starts the fade-in.
 * AlphaValue is shared by both fades, and CurTime times the hold.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The numeric values are only compared for equality in Update's switch, so the gaps of 100 between
/// them have no effect.
/// </summary>
public enum IntroStep
{
    None    = 0
,   FadeIn  = 100
,   Wait    = 200
,   InitData = 300
,   FadeOut = 400
};


public class IntroUIManager : MonoBehaviour
{

    public Image        ImageCI;
    private SharedData  SharedData;              // 전체 
    private IntroStep   IntroStep       = IntroStep.None;
    private float       AlphaValue      = 0.0f;
    private float       CurTime         = 0.0f;

    // Start is called before the first frame update
    void Start()
    {

        SharedData = FindObjectOfType<SharedData>();

        IntroStep = IntroStep.FadeIn;
    }

    // Update is called once per frame
    void Update()
    {

        switch( IntroStep )
        {

            case IntroStep.FadeIn :
                
                // 이미지 Fade In
                AlphaValue += Time.smoothDeltaTime;

                // The clamp lets the exact equality test below succeed. Without it, alpha would
                // step past 1.0 and the fade-in would never end.
                if( 1.0f < AlphaValue )   AlphaValue = 1.0f;

                ImageCI.color = new Color(1,1,1,AlphaValue);

                if( 1.0f == AlphaValue )
                {
                    IntroStep   = IntroStep.Wait;
                    CurTime     = 0.0f;
                }
                break;

            case IntroStep.Wait :
                
                // Torreren CI 0.5 초 대
                CurTime += Time.smoothDeltaTime;

                if( 0.5f <= CurTime )
                {
                    IntroStep   = IntroStep.InitData;
                }
                break;
                
            case IntroStep.InitData :
            
                // Start may not have found SharedData. This step retries the lookup every frame
                // and stays in InitData until one turns up.
                if( null == SharedData )
                {
                    SharedData = FindObjectOfType<SharedData>();
                }

                if( null != SharedData )
                {
                    DataManager.Instance.InitHelper();
                    SharedData.InitData();
                    IntroStep   = IntroStep.FadeOut;
                }

                break;

            case IntroStep.FadeOut :

                // 이미지 Fade Out
                AlphaValue -= Time.smoothDeltaTime;
                
                // The clamp at zero lets the equality test below end the fade-out.
                if( 0 > AlphaValue )        AlphaValue = 0.0f;

                ImageCI.color = new Color(1,1,1,AlphaValue);

                if( 0.0f == AlphaValue )
                {
                    // None has no case in the switch, so Update does nothing on later frames and
                    // LoadScene is requested only once.
                    IntroStep   = IntroStep.None;
                    SceneManager.LoadScene("Lobby");

                }
                break;
        }
    }
}
