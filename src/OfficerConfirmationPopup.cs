/*
 * Shows a full-screen confirmation dialog with a header, up to three body lines, either one button
 * or two, and an optional row of images. Callers use one of the two setup methods. Each fills the
 * text, wires every given button to run its action and then close, selects the matching button
 * group and opens the popup. Colors, images and close callbacks are set through separate methods
 * and last for one showing only. When the closing transition finishes, the popup restores the
 * default colors, removes all button listeners, destroys the images, and invokes and then drops
 * the registered close callbacks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

#pragma warning disable 649
public class OfficerConfirmationPopup : BaseFullScreenPopup
{
    #region Header
    /// <summary>
    /// The header and content defaults are the colors that ResetAllTxtColor restores on every
    /// close.
    /// </summary>
    [Header("Header"), SerializeField] Color defaultHeader;
    [SerializeField] TextMeshProUGUI headerTxt;
    #endregion

    #region Content
    [Header("Content"), SerializeField] Color defaultContent;
    [Header("Content-Begin"), SerializeField] TextMeshProUGUI beginTxt;
    [Header("Content-Middle"), SerializeField] TextMeshProUGUI middleTxt;
    [Header("Content-End"), SerializeField] TextMeshProUGUI endTxt;
    #endregion

    #region Grp
    [Header("Grp"), SerializeField] GameObject oneBtnGrp;
    [SerializeField] GameObject twoBtnGrp;
    [SerializeField] GameObject imageGrp;
    #endregion

    #region Two-Button
    [Header("Two-Button"), SerializeField] Button leftBtn;
    [SerializeField] TextMeshProUGUI leftBtnTxt;
    [SerializeField] ButtonSoundComponent leftBtnSoundComp;
    [SerializeField] Button rightBtn;
    [SerializeField] TextMeshProUGUI rightBtnTxt;
    [SerializeField] ButtonSoundComponent rightBtnSoundComp;
    #endregion

    #region One-Button
    [Header("One-Button"), SerializeField] Button middleBtn;
    [SerializeField] TextMeshProUGUI middleBtnTxt;
    [SerializeField] ButtonSoundComponent middleBtnSoundComp;
    #endregion

    /// <summary>
    /// A multicast delegate that collects every callback registered before the next close; it is
    /// set to null once those callbacks have run.
    /// </summary>
    UnityAction onPopupClose;

    public override void OpenPopup()
    {
        base.OpenPopup();
        mainUiTransition.PlayTransitionIn();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        // The reset runs only after the out transition completes, so a close callback runs after
        // colors, listeners and images have already been cleared.
        mainUiTransition.PlayTransitionOut(() =>
        {
            ResetAllTxtColor();
            ResetAllButtons();
            ClearImageGrp();
            onPopupClose?.Invoke();
            onPopupClose = null;
        });
    }

    public void SetupTwoButtonConfirmationPopup(string header, string begin, string middle, string end, string leftTxt,
        string rightTxt, UnityAction leftBtnAction, UnityAction rightBtnAction, SfxEnum leftOnClickSound = SfxEnum.Play_GUI_Close,
        SfxEnum rightOnClickSound = SfxEnum.Play_GUI_Close)
    {
        // Null is passed for the middle label and action, so the one-button group is left as it is
        // and then hidden.
        SetPopupDisplayData(header, begin, middle, end, leftTxt, rightTxt, null, leftBtnAction, rightBtnAction, null, leftOnClickSound, rightOnClickSound, SfxEnum.None);
        oneBtnGrp.SetActive(false);
        twoBtnGrp.SetActive(true);
        OpenPopup();
    }

    public void SetupOneButtonConfirmationPopup(string header, string begin, string middle, string end, string midTxt,
        UnityAction middleBtnAction, SfxEnum middleOnClickSound = SfxEnum.Play_GUI_Close)
    {
        // The left and right slots get nulls, so their labels, listeners and sounds are not
        // touched.
        SetPopupDisplayData(header, begin, middle, end, null, null, midTxt, null, null, middleBtnAction, SfxEnum.None, SfxEnum.None, middleOnClickSound);
        oneBtnGrp.SetActive(true);
        twoBtnGrp.SetActive(false);
        OpenPopup();
    }

    /// <summary>
    /// A null or empty body string hides its line and a non-empty one shows it; a null or empty
    /// button label leaves the label's previous text in place.
    /// </summary>
    private void SetPopupDisplayData(string header, string begin, string middle, string end, string leftTxt, 
        string rightTxt, string midTxt, UnityAction leftBtn, UnityAction rightBtn, UnityAction oneBtn, 
         SfxEnum leftOnClickSound, SfxEnum rightOnClickSound, SfxEnum oneOnClickSound)
    {
        headerTxt.SetText(header);
        if(string.IsNullOrEmpty(begin))
            beginTxt.gameObject.SetActive(false);
        else
        {
            beginTxt.SetText(begin);
            if (!beginTxt.gameObject.activeInHierarchy)
                beginTxt.gameObject.SetActive(true);
        }
        if (string.IsNullOrEmpty(middle))
            middleTxt.gameObject.SetActive(false);
        else
        {
            middleTxt.SetText(middle);
            if (!middleTxt.gameObject.activeInHierarchy)
                middleTxt.gameObject.SetActive(true);
        }
        if (string.IsNullOrEmpty(end))
            endTxt.gameObject.SetActive(false);
        else
        {
            endTxt.SetText(end);
            if (!endTxt.gameObject.activeInHierarchy)
                endTxt.gameObject.SetActive(true);
        }

        if (!string.IsNullOrEmpty(leftTxt))
            leftBtnTxt.SetText(leftTxt);
        if (!string.IsNullOrEmpty(rightTxt))
            rightBtnTxt.SetText(rightTxt);
        if (!string.IsNullOrEmpty(midTxt))
            middleBtnTxt.SetText(midTxt);
        // A null action leaves this button's listeners unchanged, which after a completed close
        // means none. The parameters shadow the button fields, hence the "this." prefix.
        if (leftBtn != null)
        {
            // Clearing first means a second setup without a close in between replaces the handler
            // instead of stacking it.
            this.leftBtn.onClick.RemoveAllListeners();
            // The caller's action runs before ClosePopup, so it executes while the popup is still
            // fully set up.
            this.leftBtn.onClick.AddListener(() =>
            {
                leftBtn?.Invoke();
                ClosePopup();
            });
            // The click sound is set only when an action is given; otherwise the button keeps its
            // previous sound.
            leftBtnSoundComp.SetOnClickSound(leftOnClickSound);
        }
        if (rightBtn != null)
        {
            this.rightBtn.onClick.RemoveAllListeners();
            this.rightBtn.onClick.AddListener(() =>
            {
                rightBtn?.Invoke();
                ClosePopup();
            });
            rightBtnSoundComp.SetOnClickSound(rightOnClickSound);
        }
        if (oneBtn != null)
        {
            middleBtn.onClick.RemoveAllListeners();
            middleBtn.onClick.AddListener(() =>
            {
                oneBtn?.Invoke();
                ClosePopup();
            });
            middleBtnSoundComp.SetOnClickSound(oneOnClickSound);
        }
    }

    /// <summary>
    /// Callbacks accumulate and each one fires once, at the next close.
    /// </summary>
    public void RegisterOnClosePopup(UnityAction callback)
    {
        onPopupClose += callback;
    }

    public void AddTransformToImageGrp(Transform target)
    {
        // SetParent keeps the world position by default, which can change the local scale, so the
        // size is forced to 122 by 122 and the scale is reset to one.
        target.SetParent(imageGrp.transform);
        target.GetComponent<RectTransform>().sizeDelta = new Vector2(122, 122);
        target.transform.localScale = Vector3.one;
        if (!imageGrp.activeInHierarchy)
            imageGrp.SetActive(true);
    }

    private void ClearImageGrp()
    {
        for (int i = 0; i < imageGrp.transform.childCount; i++)
        {
            // Destruction is deferred until the end of the frame, so the loop over childCount
            // still visits every image.
            Destroy(imageGrp.transform.GetChild(i).gameObject);
        }
        imageGrp.SetActive(false);
    }

    /// <summary>
    /// These color setters last only until the next close, when the defaults are restored.
    /// </summary>
    public void SetHeaderColor(Color targetColor)
    {
        headerTxt.color = targetColor;
    }

    public void SetBeginTxtColor(Color targetColor)
    {
        beginTxt.color = targetColor;
    }

    public void SetMiddleTxtColor(Color targetColor)
    {
        middleTxt.color = targetColor;
    }

    public void SetEndTxtColor(Color targetColor)
    {
        endTxt.color = targetColor;
    }

    private void ResetAllButtons()
    {
        leftBtn.onClick.RemoveAllListeners();
        rightBtn.onClick.RemoveAllListeners();
        middleBtn.onClick.RemoveAllListeners();
    }

    private void ResetAllTxtColor()
    {
        headerTxt.color = defaultHeader;
        beginTxt.color = defaultContent;
        middleTxt.color = defaultContent;
        endTxt.color = defaultContent;
    }
}
