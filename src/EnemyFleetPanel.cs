/*
 * Enemy fleet panel that slides horizontally in and out and fills up to three status displays.
 * xPos is indexed by enemy count: entry 0 is the hidden position and entry N is the shown position
 * for N enemies. SetupEnemyShips must therefore run before PlayTransitionIn, and xPos needs at
 * least count+1 entries. While shown, the panel listens to the player ship's engaged-target event
 * to refresh every display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EnemyFleetPanel : MonoBehaviour
{
    [SerializeField, Header("Config")] private float[] xPos;
    [SerializeField] private AnimationCurve transitionCurve;
    [SerializeField] private float transitionDuration;

    [SerializeField, Header("Setup")] private EnemyFleetStatusDisplay[] displays;
    [SerializeField] private RectTransform movementComponent;
    [SerializeField] private Canvas canvas;

    private int enemyCount = 0;

    public void PlayTransitionIn()
    {
        var playerShipEventSystem = PlayerManager.Inst.Airship.GetPlayerShip().ShipEventSystem;
        // Removing before adding keeps a single subscription when the panel is shown twice in a
        // row.
        playerShipEventSystem.onSetEngagedTarget -= RefreshAllDisplayMode;
        playerShipEventSystem.onSetEngagedTarget += RefreshAllDisplayMode;

        RefreshAllDisplayMode();

        StartCoroutine(PlayTransitionCoroutine(xPos[0], xPos[enemyCount], transitionDuration));
    }

    /// <summary>
    /// t grows by deltaTime/duration each frame and is shaped by transitionCurve. For example, a
    /// 0.5 s duration at 60 fps takes about 30 frames. The value is then snapped to end, because
    /// the last curve sample can overshoot t = 1. Scaled time is used, so a time scale of 0 stalls
    /// the slide.
    /// </summary>
    IEnumerator PlayTransitionCoroutine(float start, float end, float duration, UnityAction finishCallback = null)
    {
        canvas.enabled = true;
        Vector2 pos = movementComponent.anchoredPosition;

        float t = 0;
        while (t <= 1)
        {
            t += Time.deltaTime / duration;
            pos.x = Mathf.Lerp(start, end, transitionCurve.Evaluate(t));
            movementComponent.anchoredPosition = pos;
            yield return null;
        }

        pos.x = end;
        movementComponent.anchoredPosition = pos;
        yield return null;

        if (finishCallback != null)
        {
            finishCallback();
        }
    }

    public void PlayTransitionOut()
    {
        foreach (var display in displays)
        {
            display.UnInit();
        }

        var playerShipEventSystem = PlayerManager.Inst.Airship.GetPlayerShip().ShipEventSystem;
        playerShipEventSystem.onSetEngagedTarget -= RefreshAllDisplayMode;

        // The canvas is only disabled after the slide-out finishes, so the panel stays visible
        // while it moves.
        StartCoroutine(PlayTransitionCoroutine(xPos[enemyCount], xPos[0], transitionDuration, () =>
        {
            canvas.enabled = false;
        }));
    }

    public void SetupEnemyShips(List<Airship> enemyAirships)
    {
        // Counts past three are not clamped. They still pick xPos[enemyCount], but only the first
        // three ships get displays.
        enemyCount = enemyAirships.Count;

        // Always touches exactly three displays, so the displays array must hold at least three.
        for (int i = 0; i < 3; i++)
        {
            if (i < enemyAirships.Count)
            {
                displays[i].gameObject.SetActive(true);

                string shipRoleName = "";

                if (i == 0)
                {
                    shipRoleName = "flagship";
                }
                else if (i == 1)
                {
                    shipRoleName = "escort1";
                }
                else
                {
                    shipRoleName = "escort2";
                }

                displays[i].Init(enemyAirships[i], shipRoleName);
            }
            else
            {
                displays[i].gameObject.SetActive(false);
            }
        }
    }


    private void RefreshAllDisplayMode()
    {
        foreach (var display in displays)
        {
            display.RefreshDisplayMode();
        }
    }
}
