using UnityEngine;


/// <summary>
/// Simple script that will toggle the specified tooltip gameobject to be visible when the mouse hovers over the collider this is attached to.
/// </summary>
public class ShowCustomTooltip : MonoBehaviour
{
    public GameObject tooltip;
    public float fadeDuration = 0.2f;
    TweenAlpha tween;
    UIRect item;
    // Use this for initialization
    void Start()
    {
        // The fade works on the tooltip's own UIRect or on the first one found below it; with
        // neither, only the tween drives visibility.
        item = tooltip.GetComponent<UIRect>();

        if (item == null)
        {
            item = tooltip.GetComponentInChildren<UIRect>();
        }

        if (item != null)
        {
            item.alpha = 0f;
        }

    }

    /// <summary>
    /// A disabled component always fades the tooltip out, even when asked to show it.
    /// </summary>
    void OnTooltip(bool show)
    {
        if (!enabled)
        {
            show = false;
        }
        if (show)
        {

            if (item != null)
            {
                item.alpha = 0;
            }
            tooltip.SetActive(true);
            tween = TweenAlpha.Begin(tooltip, fadeDuration, 1);
            tween.delay = 0;
        }
        else
        {
            // Hiding waits one second before fading, while showing starts at once.
            tween = TweenAlpha.Begin(tooltip, fadeDuration, 0);
            tween.delay = 1;
        }
    }
}
