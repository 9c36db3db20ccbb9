/*
 * Shows a main and a sub text in the palegold2 and gray2 TextMeshPro styles and hides them after
 * timer seconds of real time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class WarningPreBattlePanel : MonoBehaviour
{
	#region Field
	[SerializeField] private TextMeshProUGUI mainText;
	[SerializeField] private TextMeshProUGUI subText;

	private UiTransitionComponent uiTransition;
	#endregion

	#region Behaviour
	private void Start()
	{
		// ShowText and HidePanel need this reference, so they must run after Start.
		uiTransition = GetComponent<UiTransitionComponent>();
	}
	#endregion

	#region Call
	public void HidePanel()
	{
		uiTransition.PlayTransitionOut();
	}

	public void ShowText(string textMain, string textSub,  float timer)
    {
		uiTransition.PlayTransitionIn();

		mainText.SetText(string.Format("<style=\"palegold2\">{0}</style>", textMain));
		subText.SetText(string.Format("<style=\"gray2\">{0}</style>", textSub));

		// Each call starts its own hide coroutine, and the delay ignores Time.timeScale.
		StartCoroutine(DelayHidePanel(timer));
	}
	#endregion

	#region Co-Routine
	private IEnumerator DelayHidePanel(float timer)
	{
		yield return new WaitForSecondsRealtime(timer);

		HidePanel();
	}
	#endregion
}
