/*
 * Tweens a GameObject's local position, local scale and CanvasGroup alpha on separate clocks,
 * driven by a caller that calls FixedUpdate each fixed step. A SetTarget* call zeroes that tween's
 * time and raises its flag. The next step reads the start value, and once no tween is left the
 * completion callback runs once.
 */
using System;
using UnityEngine;

public class TweenHandler
{
    public delegate void OnTweenHandlerComplete();

    /// <summary>
    /// Each call counts as this many seconds whatever time passed, so durations hold only when it
    /// is called every 0.02 s.
    /// </summary>
    private const float STEP = 0.02f;

    public OnTweenHandlerComplete onCompleteCallback;
    public float moveDuration = 0.25f;
    public float scaleSpeed = 0.25f;
    public int transition = 0; // 0 linear, 1 ease out, 2 ease in, 3 back, 4 elastic

    private GameObject target;
    private Vector3 origPos, startPos, targetPos, startScale, targetScale;
    private float startAlpha, targetAlpha, alphaDuration, scaleDuration;
    private float moveTime, scaleTime, alphaTime, delay;
    private bool bMoving, bScaling, bFading;

    public TweenHandler(GameObject target)
    {
        this.target = target;
        origPos = target.transform.localPosition;
    }

    public void FixedUpdate()
    {
        // The delay pauses every tween, running ones too: a delay of 0.05 swallows three calls
        // (0.03, 0.01, -0.01 left) and the fourth moves things.
        if (delay > 0)
        {
            delay -= STEP;
            return;
        }
        if (!bMoving && !bScaling && !bFading)
        {
            return;
        }

        Transform t = target.transform;
        if (bMoving)
        {
            // Read on the first step, so the move starts from wherever a delay or other code left
            // the object.
            if (moveTime == 0) startPos = t.localPosition;
            moveTime += STEP;
            // With the 0.25 default, calls 1 to 12 interpolate up to 0.24 and call 13 sets
            // targetPos exactly.
            bMoving = moveTime < moveDuration;
            t.localPosition = bMoving ? Lerp(startPos, targetPos, Ease(moveTime / moveDuration)) : targetPos;
        }
        if (bScaling)
        {
            if (scaleTime == 0) startScale = t.localScale;
            scaleTime += STEP;
            bScaling = scaleTime < scaleDuration;
            t.localScale = bScaling ? Lerp(startScale, targetScale, Ease(scaleTime / scaleDuration)) : targetScale;
        }
        if (bFading)
        {
            CanvasGroup canvasGroup = target.GetComponent<CanvasGroup>();
            // Without a CanvasGroup the fade still runs its clock, so the callback waits for it.
            if (alphaTime == 0) startAlpha = canvasGroup != null ? canvasGroup.alpha : targetAlpha;
            alphaTime += STEP;
            bFading = alphaTime < alphaDuration;
            if (canvasGroup != null)
            {
                canvasGroup.alpha = bFading ? startAlpha + (targetAlpha - startAlpha) * alphaTime / alphaDuration : targetAlpha;
            }
        }

        if (!bMoving && !bScaling && !bFading && onCompleteCallback != null)
        {
            // Cleared before the call, so a callback that starts a new tween and sets a new
            // callback keeps it.
            OnTweenHandlerComplete callback = onCompleteCallback;
            onCompleteCallback = null;
            callback();
        }
    }

    private float Ease(float t)
    {
        // Each curve gives 0 at t 0 and 1 or nearly so at t 1; back overshoots, giving about 1.05
        // at t 0.8.
        float s = t - 1;
        switch (transition)
        {
            case 1: return 1 + s * s * s;
            case 2: return t * t * t;
            case 3: return 1 + 2.70158f * s * s * s + 1.70158f * s * s;
            case 4: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75f) * 2.0943951f) + 1);
            default: return t;
        }
    }

    /// <summary>
    /// Unclamped, so an eased factor above 1 carries the object past the target.
    /// </summary>
    private static Vector3 Lerp(Vector3 a, Vector3 b, float f)
    {
        return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
    }

    /// <summary>
    /// Leaves the object where it is and drops the callback without running it.
    /// </summary>
    public void Stop()
    {
        bMoving = bScaling = bFading = false;
        delay = 0;
        onCompleteCallback = null;
    }

    public void SetDelay(float seconds)
    {
        delay = seconds;
    }

    public Vector3 GetPos()
    {
        return target.transform.localPosition;
    }

    public float GetTargetX()
    {
        return targetPos.x;
    }

    public void SetPos(float x, float y)
    {
        target.transform.localPosition = new Vector3(x, y, target.transform.localPosition.z);
    }

    public void SetPosX(float x)
    {
        SetPos(x, GetPos().y);
    }

    public void SetPosY(float y)
    {
        SetPos(GetPos().x, y);
    }

    public void DisplacePos(float dx, float dy)
    {
        SetPos(GetPos().x + dx, GetPos().y + dy);
    }

    public void SetTargetPos(float x, float y)
    {
        targetPos = new Vector3(x, y, GetPos().z);
        moveTime = 0;
        bMoving = true;
    }

    public void DisplaceTargetPos(float dx, float dy)
    {
        // Relative to the current position, not the old target: at x 50 heading to 100,
        // DisplaceTargetPos(10, 0) retargets to 60.
        SetTargetPos(GetPos().x + dx, GetPos().y + dy);
    }

    public void GoToOrigPos()
    {
        SetTargetPos(origPos.x, origPos.y);
    }

    public void SetToOrigPos()
    {
        SetPos(origPos.x, origPos.y);
    }

    public void ResetOrigPos()
    {
        origPos = GetPos();
    }

    public void SetScale(float x, float y, float z)
    {
        target.transform.localScale = new Vector3(x, y, z);
    }

    public void SetTargetScale(float x, float y, float z)
    {
        SetTargetScale(x, y, z, scaleSpeed);
    }

    public void SetTargetScale(float x, float y, float z, float duration)
    {
        targetScale = new Vector3(x, y, z);
        scaleDuration = duration;
        scaleTime = 0;
        bScaling = true;
    }

    public void SetAlpha(float alpha)
    {
        CanvasGroup canvasGroup = target.GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            canvasGroup.alpha = alpha;
        }
    }

    public void SetTargetAlpha(float alpha, float duration)
    {
        targetAlpha = alpha;
        alphaDuration = duration;
        alphaTime = 0;
        bFading = true;
    }
}
