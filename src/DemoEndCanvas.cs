/*
 * Shows an end-of-demo screen. A delayed sequence reveals a black background and a video from
 * streaming assets, then plays a UI transition and enables the back buttons. Listeners added once
 * in Initialize either open external links or leave through TransitionOut and PersistencePanel's
 * return to the main menu. Initialize must run before the sequence so that the video URL is set
 * and the visuals start hidden.
 */
using Narrative;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class DemoEndCanvas : MonoBehaviour
{
    [SerializeField] UiTransitionComponent uiTransitionComponent;
    [SerializeField] Animator blackBG;

    [Header("Buttons")]
    [SerializeField] Button wishBtn;
    [SerializeField] Button discordBtn;
    [SerializeField] Button backBtn;
    [SerializeField] Button backBtnSmall;

    [SerializeField] UnityEngine.Video.VideoPlayer videoPlayer;

    const string videoURL = "/Video/Ending Demo HD.mp4";

    [SerializeField] 
    float firstDelayTime = 1.0f; 
    [SerializeField]
    float secondDelayTime = 0.3f;
    public static DemoEndCanvas Inst;

    bool isInit = false;
    void Awake()
    {
        Inst = this;

        Initialize();
    }

    public void Initialize() {
        // Guard so that a second call, such as Awake followed by an explicit call, does not add
        // every button listener again, which would fire each action twice.
        if (isInit) { // Already Initialized 
            return;
        }

        wishBtn.onClick.AddListener(() =>
        {
            Application.OpenURL("https://store.steampowered.com/app/1597310/Airship_Kingdoms_Adrift/");
        });
        discordBtn.onClick.AddListener(() =>
        {
            Application.OpenURL(GlobalData.GetCommunityUrlFromCurrentLocale());
        });

        backBtn.onClick.AddListener(() =>
        {
            TransitionOut(true);

            // TransitionOut(true) above leaves the black background up so the screen stays
            // covered, and this callback hides it once PersistencePanel's main-menu transition
            // invokes it.
            PersistencePanel.Inst.TransitionToMainMenuOnDeath(() => { blackBG.enabled = false; blackBG.gameObject.SetActive(false); });
        });

        backBtnSmall.onClick.AddListener(() =>
        {
            TransitionOut(true);

            PersistencePanel.Inst.TransitionToMainMenuOnDeath(() => { blackBG.enabled = false; blackBG.gameObject.SetActive(false); });
        });

        // Appends the relative video path to the streaming assets folder, and Stop keeps the video
        // from playing until TransitionIn starts it.
        videoPlayer.url = Application.streamingAssetsPath + videoURL;
        videoPlayer.Stop();

        blackBG.gameObject.SetActive(false);                
        videoPlayer.gameObject.SetActive(false);        
        blackBG.enabled = false;

        isInit = true;
    }

    public void DelayTransitionIn() {        
        StartCoroutine(DelayCall());
    }

    IEnumerator DelayCall() {        
        // WaitForSeconds uses scaled time, so with the defaults the background and video appear
        // 1.0 s after the call and the transition starts 0.3 s later; a time scale of zero stalls
        // the sequence.
        yield return new WaitForSeconds(firstDelayTime);

        blackBG.gameObject.SetActive(true);        
        videoPlayer.gameObject.SetActive(true);        
        blackBG.enabled = true;

        yield return new WaitForSeconds(secondDelayTime);
        TransitionIn();
    }

    public void TransitionIn()
    {
        backBtnSmall.enabled = true;
        backBtn.enabled = true;

        NarrativeManager.Inst.OnSkipConversation();

        uiTransitionComponent.PlayTransitionIn(null, false);
        if (videoPlayer.isPlaying == false)
        {
            videoPlayer.Play();
        }
    }

    public void TransitionOut(bool needBlackBG = false)
    {
        uiTransitionComponent.PlayTransitionOut(null, false);
        videoPlayer.Stop();

        if (needBlackBG == false)
        {
            blackBG.enabled = false;
            blackBG.gameObject.SetActive(false);
        }
        backBtnSmall.enabled = false;
        backBtn.enabled = false;

        videoPlayer.gameObject.SetActive(false);
    }
}
