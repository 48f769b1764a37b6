using UnityEngine;


[ExecuteInEditMode]
/// <summary>
/// Disable, downgrade or extend when neccessary
/// Prevents stretching of the target
/// Needs a UIRoot parent to be useful!
/// Will work for top and bottom
/// </summary>
public class StretchToFill : MonoBehaviour
{
    /// <summary>
    /// Switches the target's anchoring between filling the parent's width and filling its height,
    /// whichever keeps the target's aspect ratio inside the parent.
    /// </summary>
    public UIWidget target;
    public UIRect parent;
    public float myRatio;
    bool modeH;
    bool firstrun;
    // Use this for initialization
    void OnEnable()
    {
        if (target == null)
        {
            target = GetComponent<UIWidget>();
        }

        // A free aspect ratio leaves nothing to keep, so the component turns itself off.
        if ((target == null) || (target.keepAspectRatio == UIWidget.AspectRatioSource.Free))
        {
            if (target == null)
            {
                Debug.LogWarning("STF: Disabled, target is null");
            }
            else
            {
                Debug.LogWarning("STF: Disabled, target aspect is free");
            }
            enabled = false;
            return;
        }
        firstrun = true;
        // The parent defaults to the left anchor's target. Update needs a parent, so one must come
        // from here or be assigned.
        if ((parent == null) && (target.leftAnchor.target != null))
        {
            parent = target.leftAnchor.target.GetComponent<UIRect>();
        }
        modeH = target.leftAnchor.target != null;
        // Zero means unset, so the ratio is taken from the target.
        if (myRatio == 0)
        {
            myRatio = target.aspectRatio;
        }
        Update();
    }

    void Update()
    {
        if (!enabled)
        {
            return;
        }
        Vector3[] maxs = parent.localCorners;
        float sx = maxs[2].x - maxs[0].x;
        float sy = maxs[2].y - maxs[0].y;
        // Width over height of the parent. For example, 1920 by 1080 gives about 1.78, and a
        // target with ratio 1.5 then takes the horizontal branch.
        float checkr = Mathf.Abs(sx / sy);
        // Anchors are rebuilt only when the mode flips, or on the first run, which is forced so
        // that the initial anchors are always set.
        if (((checkr > target.aspectRatio) == modeH) && !firstrun)
        {
            return;
        }

        firstrun = false;
        if (checkr > target.aspectRatio)
        {
            //Parent is wider than Target, make target grip horizontally
            modeH = true;
            target.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            // The opposite pair of anchors is cleared so they do not fight the side that keeps the
            // aspect ratio.
            target.topAnchor.target = null;
            target.bottomAnchor.target = null;
            target.leftAnchor.Set(parent.cachedTransform, 0, 0);
            target.rightAnchor.Set(parent.cachedTransform, 1, 0);
        }
        else
        {
            //target is wider than Parent, make target grip vertically
            modeH = false;
            target.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            target.leftAnchor.target = null;
            target.rightAnchor.target = null;
            target.topAnchor.Set(parent.cachedTransform, 1, 0);
            target.bottomAnchor.Set(parent.cachedTransform, 0, 0);
        }
        target.ResetAndUpdateAnchors();
    }
}
