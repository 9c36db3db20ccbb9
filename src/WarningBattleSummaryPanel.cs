/*
 * Shows a victory or defeat banner with a transition, hides it after a delay in real time that
 * ignores Time.timeScale, and then fires OnHideSummaryPanel.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class WarningBattleSummaryPanel : MonoBehaviour
{
	#region Field
	[SerializeField] private GameObject victoryGrp;
	[SerializeField] private TextMeshProUGUI victoryText;
	[SerializeField] private GameObject defeatGrp;
	[SerializeField] private TextMeshProUGUI defeatText;

	private UiTransitionComponent uiTransition;
	public UnityAction OnHideSummaryPanel;
	#endregion

	private void Start()
	{
		// The show and hide methods use uiTransition, which is only set here, so they need Start
		// to have run.
		uiTransition = GetComponent<UiTransitionComponent>();

		victoryGrp.SetActive(false);
		defeatGrp.SetActive(false);
	}

    #region Call Function
    public void HidePanel()
    {
        uiTransition.PlayTransitionOut();
    }

    public void ShowVictory(float timer)
    {
		defeatGrp.SetActive(false);
		victoryGrp.SetActive(true);

		uiTransition.PlayTransitionIn();

		StartCoroutine(DelayHidePanel(timer));
	}

	public void ShowDefeat(float timer)
    {
		victoryGrp.SetActive(false);
		defeatGrp.SetActive(true);

		uiTransition.PlayTransitionIn();

		StartCoroutine(DelayHidePanel(timer));
    }

	public void SetText(string text)
	{
		// Writes only to the group active in the hierarchy, so call it after ShowVictory or
		// ShowDefeat.
		if (victoryGrp.activeInHierarchy) victoryText.SetText(text);
		if (defeatGrp.activeInHierarchy) defeatText.SetText(text);
	}
	#endregion

	#region Coroutine
	private IEnumerator DelayHidePanel(float timer)
    {
		yield return new WaitForSecondsRealtime(timer);

		HidePanel();

        OnHideSummaryPanel?.Invoke();
        // Cleared after one call, so a listener must be added again for each showing.
        OnHideSummaryPanel = null;
    }
	#endregion
}
