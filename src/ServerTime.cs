/*
 * Keeps three clocks: the in-game era date, the session span and total play time. Nothing advances
 * until Init, which sets the era to a fixed start date plus the saved session ticks times
 * GAME_WORLD_TIME_SACLE. Each frame Update advances all three, feeds scaled game seconds to
 * industry production and refreshes lighting when the era minute changes. TimeJump runs a
 * coroutine that fast-forwards era time, accelerating then braking, while Update stands still and
 * input is off, then restores everything and calls back.
 */
using System;
using System.Collections;
using UnityEngine;

public class ServerTime : MonoBehaviour
{
    public static ServerTime Inst;

    /// <summary>
    /// Game seconds per session second: era time moves this many times faster than session time,
    /// and time jumps divide by it to find session time.
    /// </summary>
    public static int GAME_WORLD_TIME_SACLE = 3;

    /// <summary>
    /// 初期時間なう
    /// </summary>
    private DateTime eraTime = DateTime.Today;
    /// <summary>
    /// Era zero: Init and ResetTime restore it, and the era is this plus session ticks times the
    /// scale.
    /// </summary>
    private readonly DateTime startEraTime = new DateTime(592, 10, 14, 5, 45, 0);
    /// <summary>
    /// Starts at -1, outside 0–59, so the first Update after Init always refreshes lighting.
    /// </summary>
    private int previousMinute = -1; // the previous minute the game was in
    private TimeSpan sessionDateTime;
    private TimeSpan totalPlayTimeSpan;
    private DateTime lastRestTime;
    private float tmpUnscaledDeltaTime = 0.0f;
    private float tmpDelta = 0.0f;
    private bool isInit = false;
    /// <summary>
    /// Non-null while a jump runs; Update and further TimeJump calls do nothing meanwhile.
    /// </summary>
    private Coroutine timeJumpCr = null;

    // TimeJump - Time Jump 
    private float minVelocity = 600;         // Min phase: For 1 game hour (3600 s) to become 1 server hour (60 sec), we need to spend (3600 / 600 = 6 secs) = (All / minV = t)
    /// <summary>
    /// Game seconds per real second, so 10800 is three game hours each second.
    /// </summary>
    private float maxVelocity = 10800;
    private float accelRate = 1200;
    private float decelRate = -1200;
    private float decelBufferDistance = 600;
    private float distanceToPlayTick = 600; // play once every "this" distance travelled

    void Awake()
    {
        if (Inst == null)
        {
            Inst = this;
        }
    }

    void Update()
    {
        if (isInit == false)
            return;

        if (timeJumpCr != null)
            return;

        // Scaled delta, so a zero time scale freezes the world and session time; cinematics zero
        // it as well.
        tmpDelta = Time.deltaTime;

        // Cinematics
        if (TimelineManager.Inst.isInCinematicSequence)
        {
            tmpDelta = 0;
        }

        tmpUnscaledDeltaTime = Time.unscaledDeltaTime;
        // Unscaled, so play time keeps counting through pauses and cinematics.
        totalPlayTimeSpan = totalPlayTimeSpan.Add(TimeSpan.FromSeconds(tmpUnscaledDeltaTime));
        sessionDateTime = sessionDateTime.Add(TimeSpan.FromSeconds(tmpDelta));
        eraTime = eraTime.AddSeconds(tmpDelta * ServerTime.GAME_WORLD_TIME_SACLE);

        IndustryProductionManager.Inst.UpdateProduceTime(tmpDelta * ServerTime.GAME_WORLD_TIME_SACLE);
        // Check if the current minute is different from the previous minute
        if (eraTime.Minute != previousMinute)
        {
            previousMinute = eraTime.Minute; // Update previous minute
            ForceUpdateLightingWithCurrentTime();
        }
    }
    /// <summary>
    /// E.g. 3600 s of saved session ticks gives 05:45 plus 3 h, so lighting is set to 8.75 hours.
    /// </summary>
    public void Init(long sessionTimeStamp, long totalPlaytimeTimeStamp)
    {
        isInit = true;

        eraTime = startEraTime;
        totalPlayTimeSpan = TimeSpan.FromTicks(totalPlaytimeTimeStamp);
        var timeOfDay = GetTimeOfDay(sessionTimeStamp);
        TimeOfDay.Inst.SetTimeOfDay(timeOfDay);
    }
    /// <summary>
    /// Adds the scaled ticks to the current era rather than to the start date, so each call moves
    /// the era again; Init resets the era first.
    /// </summary>
    public float GetTimeOfDay(long sessionTimeStamp)
    {
        sessionDateTime = TimeSpan.FromTicks(sessionTimeStamp);
        eraTime = eraTime.AddTicks(sessionTimeStamp * GAME_WORLD_TIME_SACLE);
        return (float)eraTime.TimeOfDay.TotalHours;
    }
    public void SetSessionDateTime(TimeSpan addTimeSpan)
    {
        sessionDateTime = addTimeSpan;
    }
    public DateTime GetEraDateTime()
    {
        return eraTime;
    }
    public void ForceUpdateLightingWithCurrentTime()
    {
        float timeOfDay = (float)eraTime.TimeOfDay.TotalHours;
        TimeOfDay.Inst.SetTimeOfDay(timeOfDay);
       
        SceneController.Inst.UpdateTimeMinute(eraTime.Minute);
    }
    public long GetSessionTimeTicks()
    {
        return GetSessionDateTime().Ticks;
    }
    public TimeSpan GetSessionDateTime()
    {
        return sessionDateTime;
    }
    public long GetPlayTime()
    {
        return totalPlayTimeSpan.Ticks;
    }
    /// <summary>
    /// Stops Update advancing until Init runs again; session and play time are kept.
    /// </summary>
    public void ResetTime()
    {
        isInit = false;
        eraTime = startEraTime;
    }
    public void SetLastRestTimeOnInitData(long time)
    {
        SetLastRestTime(new DateTime(time));
    }

    public void SetLastRestTime(DateTime time)
    {
        lastRestTime = time;
    }
    public long GetLastRestTimeTicks()
    {
        return GetLastRestTimeDateTime().Ticks;
    }
    public DateTime GetLastRestTimeDateTime()
    {
        return lastRestTime;
    }

    /// <summary>
    /// If the target clock time is earlier than now, it rolls to the next day: at 22:00 a jump to 6
    /// adds 8 hours. An equal time adds zero.
    /// </summary>
    public void TimeJump(int setHour, int setMinute = 0, Action onFinishedCallback = null)
    {
        var currentTime = eraTime.TimeOfDay;
        var targetTime = new TimeSpan(setHour, setMinute, 0);
        TimeSpan totalGameTimeToAdd = new TimeSpan();

        if (currentTime > targetTime)
        {
            targetTime = targetTime.Add(new TimeSpan(1, 0, 0, 0));
        }

        totalGameTimeToAdd = targetTime - currentTime;

        TimeJump(totalGameTimeToAdd, onFinishedCallback);
    }
    /// <summary>
    /// A call made while a jump runs is dropped, and its callback never runs.
    /// </summary>
    public void TimeJump(TimeSpan totalGameTimeToAdd, Action onFinishedCallback = null)
    {
        // If already in a time jump coroutine, return
        if (timeJumpCr != null)
            return;

        timeJumpCr = StartCoroutine(TimeJumpCoroutine(totalGameTimeToAdd, onFinishedCallback));
    }
    /// <summary>
    /// secondToAdd is in game seconds; session time gets it divided by the scale, keeping the same
    /// ratio as Update.
    /// </summary>
    void TimeJump_Internal(float secondToAdd)
    {
        eraTime = eraTime.AddSeconds(secondToAdd);
        IndustryProductionManager.Inst.UpdateProduceTime(secondToAdd);
        TimeOfDay.Inst.SetTimeOfDay((float)eraTime.TimeOfDay.TotalHours);
        PersistencePanel.Inst.ForceUpdateDateTimeDisplay();
        sessionDateTime = sessionDateTime.Add(TimeSpan.FromSeconds(secondToAdd / ServerTime.GAME_WORLD_TIME_SACLE));
    }

    IEnumerator TimeJumpCoroutine(TimeSpan totalGameTimeToAdd, Action onFinishedCallback)
    {
        LocalTimeManager.SetTimeEnable(false);

        PersistencePanel.Inst.SetInteractableSettingButton(false);

        InputSystemManager.Inst.SetGlobalInputControl(false);

        AbstractGameModeController currentController = SceneController.Inst.GetCurrentActiveController();
        if (currentController is PortController portController)
        {
            portController.SceneCanvasPlayTransitionOutForTimeJump();
        }
        else
        {
            currentController.SceneCanvasPlayTransitionOut();
        }

        PersistencePanel.Inst.FullScreenVFX.TimeJumpFade(true);

        AkSoundEngine.PostEvent("Stop_SFX_Ship_MAB_Decend_S", CameraManager.Inst.MainCamera.gameObject);
        LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X10);

        // Distance is whole game seconds, rounded up, so a zero span still runs one frame that
        // adds nothing.
        var totalDistanceToJump = Math.Ceiling(totalGameTimeToAdd.TotalSeconds);
        var totalDistanceLeft = totalDistanceToJump;
        float velocity = 0.0f;
        // Starting at the threshold makes the first step play the tick sound.
        float tickDistanceCount = distanceToPlayTick;

        bool toStop = false;

        while (toStop == false)
        {
            // Braking distance v²/(2|a|): at the full 10800 velocity that is 48600 game seconds,
            // plus the 600 buffer.
            float distanceToAccel = -(velocity * velocity) / (2.0f * decelRate);
            // "Buffer" zone so that time jump can decelerate
            distanceToAccel += decelBufferDistance;

            if (totalDistanceLeft <= distanceToAccel)
            {
                // Clamped at minVelocity, so braking never halts the jump before the distance runs
                // out; the first frame also starts at 600.
                velocity = Math.Clamp(velocity + (decelRate * Time.unscaledDeltaTime), minVelocity, maxVelocity);
            }
            else
            {
                velocity = Math.Clamp(velocity + (accelRate * Time.unscaledDeltaTime), minVelocity, maxVelocity);
            }
            // Uses unscaled delta so the time scale does not change jump speed; the last step is
            // cut to the remainder and ends the loop.
            var tickDistanceToAdd = velocity * Time.unscaledDeltaTime;
            if (tickDistanceToAdd > totalDistanceLeft)
            {
                tickDistanceToAdd = (float)totalDistanceLeft;
                toStop = true;
            }

            totalDistanceLeft -= tickDistanceToAdd;
            TimeJump_Internal(tickDistanceToAdd);

            // Play SFX: Each tick
            tickDistanceCount += tickDistanceToAdd;
            if (tickDistanceCount >= distanceToPlayTick)
            {
                AkSoundEngine.PostEvent("Play_Shipyard_Rotate", CameraManager.Inst.MainCamera.gameObject);
                tickDistanceCount = 0;
            }

            yield return null;
        }

        PersistencePanel.Inst.FullScreenVFX.TimeJumpFade(false);

        AkSoundEngine.PostEvent("Stop_Ship_MAB_Ascend_S", CameraManager.Inst.MainCamera.gameObject);

        // Lets the fade play for 2.5 real seconds before time, the settings button and input come
        // back.
        yield return new WaitForSecondsRealtime(2.5f);
        LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1);
        LocalTimeManager.SetTimeEnable(true);

        PersistencePanel.Inst.SetInteractableSettingButton(true);

        InputSystemManager.Inst.SetGlobalInputControl(true);

        currentController.SceneCanvasPlayTransitionIn();

        PlayerManager.Inst.Airship.UpdateShipTransferArrived();

        // Cleared before the callback so the callback may start another jump.
        timeJumpCr = null;

        onFinishedCallback?.Invoke();
    }
}
