/*
 * Floating status label built on BaseFloatingText. SetMessage fills the text and icon, restarts a
 * scale-in animation and picks a drift direction and speed from the scroll type. Each frame the
 * base update runs first. ScrollRandomWithDamp then bleeds off speed, and moveTransform is
 * translated along the chosen direction, except in debug mode, where the label stays put. All
 * timing uses unscaled time, so the motion continues while the game's time scale is zero or
 * reduced.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatusEffectFloatingText : BaseFloatingText
{
    public Vector3 scrollDirection;
    public enum TextType
    {
        ScrollUp, ScrollDown, ScrollRandomWithDamp, NoScroll, Attack
    };

    [SerializeField][Header("Setup")]
    float scalingTextDuration;
    [SerializeField]
    AnimationCurve scalingTextCurve;
    [SerializeField] Image buffImg;
    [SerializeField] Transform moveTransform;
    [SerializeField] float moveSpeed;
    [SerializeField] Vector2 randomMoveSpeed;
    [SerializeField] float dampingRemainingPercentOverDuration;
    [SerializeField] float dampingDuration;

    TextType scrollType;
    Coroutine scalingTextCr;
    float currentMoveSpeed;
    bool debug = false;

    public void SetMessage(TextType inScrollType, string txt, Sprite spr, bool debug = false)
    {
        this.debug = debug;
        this.scrollType = inScrollType;
        this.text.SetText(txt);
        // Only debug mode hides the icon for a missing sprite; otherwise a null sprite is still
        // assigned.
        if (debug && (spr == null))
        {
            this.buffImg.gameObject.SetActive(false);
        }
        else
        {
            this.buffImg.sprite = spr;
        }

        this.currentMoveSpeed = this.moveSpeed;
        UpdateText();
        // Attack has no case here, so scrollDirection keeps its current value.
        switch (this.scrollType)
        {
            case TextType.ScrollUp:
                this.scrollDirection = Vector3.up;
                break;
            case TextType.ScrollDown:
                this.scrollDirection = -Vector3.up;
                break;
            case TextType.ScrollRandomWithDamp:
                // Random.Range with ints gives whole degrees from 0 to 359, rotating up into any
                // in-plane direction. The speed is drawn between randomMoveSpeed.x and
                // randomMoveSpeed.y.
                this.scrollDirection = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.forward) * Vector3.up;
                this.currentMoveSpeed = Random.Range(this.randomMoveSpeed.x, this.randomMoveSpeed.y);
                break;
            case TextType.NoScroll:
                this.scrollDirection = Vector3.zero;
                break;
        }
    }

    protected override void RemoveFromParentList()
    {
        base.RemoveFromParentList();
    }

    void UpdateText()
    {
        // A zero duration skips the animation, which also keeps the coroutine from dividing by
        // zero.
        if (!Mathf.Approximately(this.scalingTextDuration, 0))
        {
            if (this.scalingTextCr != null)
            {
                StopCoroutine(this.scalingTextCr);
            }
            this.scalingTextCr = StartCoroutine(ScalingTextCoroutine());
        }        
    }

    IEnumerator ScalingTextCoroutine()
    {
        float timer = 0;
        this.rt.localScale = Vector3.one * this.scalingTextCurve.Evaluate(timer);

        // timer advances by dt/duration, so a 0.5 s duration reaches 1 after about 0.5 s. The last
        // evaluate at 1 pins the exact end scale after the loop overshoots.
        while(timer <= 1)
        {
            timer += Time.unscaledDeltaTime / this.scalingTextDuration;
            this.rt.localScale = Vector3.one * this.scalingTextCurve.Evaluate(timer);
            yield return null;
        }
        this.rt.localScale = Vector3.one * this.scalingTextCurve.Evaluate(1);

        this.scalingTextCr = null;
    }

    protected override void Update()
    {
        base.Update();

        if (this.scrollType == TextType.ScrollRandomWithDamp)
        {
            // The limit is recomputed from the current speed each frame, so the decay is
            // exponential. Example: speed 100, remaining 0.2, duration 2 and dt 0.1 give a limit
            // of 20 and a decay of 4, so the speed becomes 96.
            float speedLimit = this.currentMoveSpeed * this.dampingRemainingPercentOverDuration;
            float speedDecay = (this.currentMoveSpeed - speedLimit) / this.dampingDuration * Time.unscaledDeltaTime;
            this.currentMoveSpeed -= speedDecay;                 
        }

        if (!this.debug)
        {
            this.moveTransform.Translate(this.scrollDirection * this.currentMoveSpeed * Time.unscaledDeltaTime);
        }
    }

    public void DebugOverrideText(string txt)
    {
        this.text.SetText(txt);
        // The alignment is assigned only when it differs.
        if(this.text.alignment != TextAlignmentOptions.MidlineLeft)
        {
            this.text.alignment = TextAlignmentOptions.MidlineLeft;
        }
    }

    public void OverrideTextColor(Color color)
    {
        this.text.color = color;
    }
}
