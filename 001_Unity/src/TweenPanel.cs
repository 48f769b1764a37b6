/*
 * Animates a UIPanel's clip offset and clip size by linear blending. Begin gets the tweener
 * through UITweener.Begin, takes the panel's current values as the start and stores the targets.
 * OnUpdate then blends the two pairs through properties that read and write the panel directly.
 */
using UnityEngine;
/// <summary>
/// Tween the panel's clip offset and clip size.
/// </summary>
public class TweenPanel : UITweener {
    public Vector2 offsetFrom;
    public Vector2 offsetTo;

    public Vector2 sizeFrom;
    public Vector2 sizeTo;

    UIPanel mPanel;

    void Awake()
    {
        mPanel = GetComponent<UIPanel>();
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // At factor 0.25, an offset going from (0,0) to (100,40) gives (25,10).
        OffsetValue = offsetFrom * (1f - factor) + offsetTo * factor;
        SizeValue = sizeFrom * (1f - factor) + sizeTo * factor;
    }

    protected Vector2 OffsetValue { get { return mPanel.clipOffset; } set { mPanel.clipOffset = value; }
    }
    protected Vector2 SizeValue {
        get { var p = mPanel.baseClipRegion; return new Vector2(p.z, p.w); }
        set {
            // Only z and w are replaced; x and y of the clip region keep their current values.
            var p = mPanel.baseClipRegion;
            p.z = value.x; p.w = value.y;
            mPanel.baseClipRegion = p;
        }
    }

    public override void SetStartToCurrentValue () { offsetFrom = OffsetValue; sizeFrom = SizeValue; }
    public override void SetEndToCurrentValue () { offsetTo = OffsetValue; sizeTo = SizeValue; }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>

    static public TweenPanel Begin (UIPanel p, float duration, Vector2 offsetTo,Vector2 sizeTo)
    {
        TweenPanel comp = UITweener.Begin<TweenPanel>(p.gameObject, duration);
        // Assigned here so the reads below use p even if Awake has not set mPanel yet.
        comp.mPanel = p;

        comp.offsetFrom = comp.OffsetValue;
        comp.offsetTo = offsetTo;
        comp.sizeFrom = comp.SizeValue;
        comp.sizeTo = sizeTo;
     
        // A zero or negative duration applies the end values at once and disables the tween.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
