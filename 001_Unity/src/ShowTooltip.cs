/*
 * Shows a localized or raw text tooltip on hover and hides it on exit, remembering whether it is
 * showing so UpdateTooltipText can refresh an open tooltip.
 */
using UnityEngine;
using IndustryModel;

public class ShowTooltip : MonoBehaviour
{
    public string showText;
    public bool skipUnlocalized;
    public bool localize = true;
    bool isShowing;
    bool InternalShowTooltip()
    {
        string loco = showText;
        if (localize)
        {
            loco = Loca.Get(showText);
            // Loca.Get returning the key unchanged counts as untranslated; with skipUnlocalized
            // nothing is shown and isShowing stays false.
            if (loco == showText && skipUnlocalized)
            {
                return false;
            }
        }
        UICraftyTooltip.ShowSimpleText(loco);
        return true;
    }
    void OnTooltip(bool doshow)
    {
        if (doshow)
        {
            isShowing = InternalShowTooltip();
        }
        else
        {
            isShowing = false;
            UICraftyTooltip.HideTooltip();
        }
    }

    public void UpdateTooltipText(string newtext)
    {
        showText = newtext;
        if (isShowing)
        {
            InternalShowTooltip();
        }
    }
}
