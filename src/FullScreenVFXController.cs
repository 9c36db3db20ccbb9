/*
 * Drives two full-screen overlay effects through per-object material copies: a black-screen
 * material whose float properties are set by name, and a time-jump material whose "_Value" float
 * is animated by a coroutine. Start must run before any setter, because it creates the material
 * instances and caches the property id that the other methods write to. Init resets both effects.
 * Then, if an airship pointer was supplied through SetupAirshipPointer and it has a ship, Init
 * hooks the ship's vital-part event so the black screen's "_Integrity" property follows the
 * reported percentage.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FullScreenVFXController : MonoBehaviour
{
    #region Black Screen
    [SerializeField, Header("Setup - BlackScreen Fade")] float gameOverFadeInDuration = 1f;
    [SerializeField] float gameOverFadeOutDuration = 2f;

    [SerializeField] AnimationCurve gameOverFadeInCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [SerializeField] AnimationCurve gameOverFadeOutCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);

    [SerializeField, Header("BlackScreen")] Image blackScreenImg;
    Material blackScreenMatInst;/*실제로 인스턴스화 된 머티리얼*/

    [SerializeField, Header("Setup - TimeJump Fade")] float timeJumpFadeInDuration = 1f;
    [SerializeField] float timeJumpFadeOutDuration = 2f;

    [SerializeField] AnimationCurve timeJumpFadeInCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [SerializeField] AnimationCurve timeJumpFadeOutCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
    #endregion
    Coroutine gameOverCr;/*게임 오버 페이드 코루틴 캐싱용*/

    [SerializeField, Header("Timejump")] Image timeJumpScreenImg;
    Material timeJumpMatInst;
    Coroutine timeJumpCr;

    /// <summary>
    /// Cached id of the "_Value" shader property, filled in Start and used only for the time-jump
    /// material.
    /// </summary>
    int valueId;
    private AirshipPointer currentPointer;

    void Start()
    {
        // 어드레서블이라면 이미 인스턴스화 된 경우가 많지만, 그래도 안전하게 인스턴스화
        blackScreenMatInst = new Material(blackScreenImg.material);
        blackScreenMatInst.name = blackScreenImg.material.name + " (Instance)";
        blackScreenImg.material = blackScreenMatInst;

        timeJumpMatInst = new Material(timeJumpScreenImg.material);
        timeJumpMatInst.name = timeJumpScreenImg.material.name + " (Instance)";
        timeJumpScreenImg.material = timeJumpMatInst;

        valueId = Shader.PropertyToID("_Value");
    }
    public void SetupAirshipPointer(AirshipPointer airship)
    {
        currentPointer = airship;
    }

    public void Init()
    {
        //게임 시작할 때 계속 스스로의 머티리얼 블랙스크린 값들 리셋시키기.
        ResetFullScreenVFX();

        if (currentPointer == null)
        {
            return;
        }

        Airship ship = currentPointer.GetShip();
        if (ship == null)
        {
            return;
        }

        //선체 이벤트 시스템 가져오기
        var shipEvent = ship.ShipEventSystem;

        //이벤트 구독
        shipEvent.onVitalPartMinPercentageUpdate += (float currentPercentage, float percentageDiff) =>
        {
            // The handler goes through the PersistencePanel singleton's FullScreenVFX and writes
            // the event's current percentage straight into "_Integrity".
            PersistencePanel.Inst.FullScreenVFX.SetBlackScreenValue("_Integrity", currentPercentage);
        };
    }

    public void ResetFullScreenVFX()
    {
        //블랙스크린 값, 완전히 잘 설정되어있는 시점에 수행할 것.
        SetBlackScreenValue("_Integrity", 1f);
        SetBlackScreenValue("_Hit", 0f);

        SetTimeJumpValue(0f);
    }

    void SetTimeJumpValue(float val)
    {
        // The overlay is switched off whenever the value is approximately zero, so a finished
        // fade-out or a reset hides it entirely.
        timeJumpScreenImg.gameObject.SetActive(!Mathf.Approximately(val, 0f));
        timeJumpMatInst.SetFloat(valueId, val);
    }

    public void TimeJumpFade(bool isFadeIn)
    {
        // Stopping the running fade first keeps two coroutines from writing to the same material
        // in the same frames; the new fade starts again from t = 0, not from the current value.
        if(timeJumpCr != null) StopCoroutine(timeJumpCr);

        timeJumpCr = StartCoroutine(TimeJumpCoroutine(isFadeIn));
    }

    IEnumerator TimeJumpCoroutine(bool isFadeIn)
    {
        var curve = isFadeIn ? timeJumpFadeInCurve : timeJumpFadeOutCurve;
        var duration = isFadeIn ? timeJumpFadeInDuration : timeJumpFadeOutDuration;
        float t = 0f;

        //첫 프레임 부터 곡선 시작으로 쳐들어가기
        yield return null;

        while (t <= 1f)
        {
            // Unscaled time keeps the fade moving even when Time.timeScale is 0. With duration 2
            // at 60 fps, t grows by about 0.0083 per frame, so the curve is sampled over roughly
            // 120 frames; the last pass overshoots 1 and is clamped to the curve's end. A duration
            // of 0 makes t infinite on the first step, which clamps to 1 and ends the loop.
            t += Time.unscaledDeltaTime / duration;
            SetTimeJumpValue(Mathf.Clamp01(curve.Evaluate(Mathf.Clamp01(t))));
            yield return null;
        }

        timeJumpCr = null;
    }

    /*블랙스크린 머티리얼 값 조절해주는 메서드 (이미 인스턴스화 된 터라 머티리얼 사용해도 다른 것에 영향을 미치지 않음)*/
    public void SetBlackScreenValue(string name, float integrityPercent)
    {
        blackScreenMatInst.SetFloat(name, integrityPercent);
    }

    public void GameOverFade(bool isFadeIn = true)
    {
        // not use
    }

    IEnumerator GameOverFadeCoroutine(bool isFadeIn)
    {
        var curve = isFadeIn ? gameOverFadeInCurve : gameOverFadeOutCurve;
        var duration = isFadeIn ? gameOverFadeInDuration : gameOverFadeOutDuration;
        float t = 0f;

        //첫 프레임 부터 곡선 시작으로 쳐들어가기
        yield return null;

        /*머티리얼이 바뀌기 시작.*/
        while (t <= 1f)
        {
            // Same timing as the time-jump loop, but the curve output goes to the black-screen
            // material's "_GameOverFade" property.
            t += Time.unscaledDeltaTime / duration;
            blackScreenMatInst.SetFloat("_GameOverFade", Mathf.Clamp01(curve.Evaluate(Mathf.Clamp01(t))));
            yield return null;
        }

        gameOverCr = null;
    }


}
