/*
 * Shows a one-line warning, colouring the top and bottom lines with a given colour or
 * defaultColor, and hides it after a real-time delay of three seconds unless another is given.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class WarningPanel : MonoBehaviour
{
	#region Field
	[SerializeField] private TextMeshProUGUI textField;
	[SerializeField] private Color defaultColor;
	[SerializeField] private Image lineImageTop;
	[SerializeField] private Image lineImageBottom;

	private UiTransitionComponent uiTransition;
	#endregion

	#region Behaviour
	private void Start()
	{
		uiTransition = GetComponent<UiTransitionComponent>();
	}
	#endregion

	#region Call Function
	public void HidePanel()
	{
		uiTransition.PlayTransitionOut();
	}

	public void ShowText(string text, Color color, float timer = 3f)
	{
		uiTransition.PlayTransitionIn();

		textField.text = text;
		lineImageTop.color = color;
		lineImageBottom.color = color;

		// WaitForSecondsRealtime ignores Time.timeScale, so the panel hides on time even when
		// timeScale is zero.
		StartCoroutine(DelayHidePanel(timer));
	}

	/// <summary>
	/// Same as the overload above, with defaultColor for both lines.
	/// </summary>
	public void ShowText(string text, float timer = 3f)
    {
		uiTransition.PlayTransitionIn();

		textField.text = text;
		lineImageTop.color = defaultColor;
		lineImageBottom.color = defaultColor;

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
