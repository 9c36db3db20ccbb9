/*
 * Shows a main and a sub text and hides them when a countdown, run in Update on unscaled time,
 * passes zero.
 */
using UnityEngine;
using TMPro;

public class WarningExtraPanel : MonoBehaviour
{
    #region Field
    [SerializeField] private TextMeshProUGUI mainText;
	[SerializeField] private TextMeshProUGUI subText;

	private UiTransitionComponent uiTransition;
	private float displayTimer;
	#endregion

	#region Behaviour
	private void Start()
	{
		uiTransition = GetComponent<UiTransitionComponent>();
	}

    private void Update()
    {
        if (displayTimer > 0f)
        {
			displayTimer -= Time.unscaledDeltaTime;

			// After HidePanel the value is negative, so the check above stops further hides until
			// ShowText sets a new time.
			if (displayTimer < 0f) HidePanel();
        }
    }
    #endregion

    #region Call
    public void HidePanel()
    {
        uiTransition.PlayTransitionOut();
    }

    public void ShowText(string textMain, string textSub, float timer)
    {
        uiTransition.PlayTransitionIn();

        if (mainText != null) mainText.text = textMain;
        if (subText != null) subText.text = textSub;

        // Non-positive times become 0.1 seconds, so the panel still hides itself.
        if (timer <= 0f) timer = 0.1f;
        displayTimer = timer;
    }
    #endregion
}
