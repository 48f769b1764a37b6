/*
 * Shows one modal dialog through the static instance set in Start. Showing pauses game time,
 * remembering whether it was already paused, and shows one captioned button per caption with
 * wrap-around left/right navigation. It also stores the callback. Closing restores the pause state
 * and passes the button's number to the callback. A cancel, reported as -1, is dropped for dialogs
 * opened through ShowInstance. After closing, the next message is shown, or the game-over screen
 * if no message is left and the game is over.
 */
using DarkTonic.MasterAudio;
using IndustryModel;
using System;
using UnityEngine;

public class Dialog : MonoBehaviour
{
    public delegate void DlgResult(int res);

    [Serializable]
    public struct SButton
    {
        public UIButton bt;

        public Translate cap;
    }

    public GameObject window;

    public UIButton btClose;

    public UILabel lblText;

    public UILabel lblSmallertext;

    public UISprite spSpecialbg;

    public string sndPopup;

    public string sndClose;

    public SButton[] buttons;

    public UIGrid btGrid;

    private DlgResult callback;

    /// <summary>
    /// Every ShowInstance call sets this to true, and when it is true a cancel result does not
    /// reach the callback.
    /// </summary>
    private bool isButtonDlg;

    private static bool alignright;

    public static Dialog inst;

    /// <summary>
    /// The pause state from before showing, which CloseWindow restores.
    /// </summary>
    private bool wasPaused;

    public Color defaultColor = new Color(0.3529412f, 0.3529412f, 0.3529412f);

    public Color specialColor = Color.white;

    public static bool Visible
    {
        get
        {
            if (inst != null && inst.window != null)
            {
                return inst.window.activeSelf;
            }
            return false;
        }
    }

    private void Start()
    {
        // The static helpers depend on this assignment; a call before Start reaches a null inst.
        // Each button closes with a result taken from its name, and the close button cancels.
        inst = this;
        SButton[] array = buttons;
        foreach (SButton sButton in array)
        {
            EventDelegate.Add(sButton.bt.onClick, CloseDialog);
        }
        EventDelegate.Add(btClose.onClick, CancelDialog);
    }

    private void ShowInstance(string txt, string[] btcap, DlgResult result)
    {
        if (TimeController.inst != null)
        {
            wasPaused = TimeController.inst.Paused;
            TimeController.inst.Paused = true;
        }
        if (!string.IsNullOrEmpty(sndPopup))
        {
            MasterAudio.PlaySound(sndPopup);
        }
        isButtonDlg = true;
        // Only the first btcap.Length buttons are shown, and extra captions are ignored. Left and
        // right wrap around among the shown buttons; with three captions, button 0 goes left to 2
        // and button 2 goes right to 0. A single button points to itself, and the first button
        // starts selected.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (btcap.Length > i)
            {
                UIKeyNavigation component = buttons[i].bt.GetComponent<UIKeyNavigation>();
                if (component != null)
                {
                    component.startsSelected = i == 0;
                    if (btcap.Length > 1)
                    {
                        if (i > 0)
                        {
                            component.onLeft = buttons[i - 1].bt.gameObject;
                        }
                        else
                        {
                            component.onLeft = buttons[btcap.Length - 1].bt.gameObject;
                        }
                        if (i < btcap.Length - 1)
                        {
                            component.onRight = buttons[i + 1].bt.gameObject;
                        }
                        else
                        {
                            component.onRight = buttons[0].bt.gameObject;
                        }
                    }
                    else
                    {
                        component.onLeft = (component.onRight = buttons[0].bt.gameObject);
                    }
                }
                buttons[i].bt.gameObject.SetActive(value: true);
                buttons[i].bt.isEnabled = true;
                buttons[i].cap.LangKey = btcap[i];
            }
            else
            {
                buttons[i].bt.gameObject.SetActive(value: false);
            }
        }
        if (spSpecialbg != null)
        {
            spSpecialbg.gameObject.SetActive(value: false);
        }
        window.SetActive(value: true);
        if (btGrid != null)
        {
            btGrid.Reposition();
            btGrid.repositionNow = true;
        }
        lblText.color = defaultColor;
        // txt is treated as a localisation key.
        lblText.text = Loca.Get(txt);
        lblSmallertext.text = string.Empty;
        callback = result;
    }

    /// <summary>
    /// With txt set, the headline is localised here with a trailing line break, and txt goes into
    /// the smaller label as given. The colour and background are set after ShowInstance, because
    /// ShowInstance resets both.
    /// </summary>
    private void ShowSpecialInstance(string headline, string txt, string background, string[] btcap, DlgResult result)
    {
        if (!string.IsNullOrEmpty(txt))
        {
            headline = Loca.Get(headline) + "\n";
        }
        ShowInstance(headline, btcap, result);
        lblText.color = specialColor;
        if (spSpecialbg != null)
        {
            spSpecialbg.gameObject.SetActive(value: true);
            spSpecialbg.spriteName = background;
        }
        if (!string.IsNullOrEmpty(txt))
        {
            lblSmallertext.text = txt;
        }
    }

    public static void Show(string txt, DlgResult result = null)
    {
        inst.ShowInstance(txt, new string[1]
        {
            "caption_ok"
        }, result);
    }

    public static void Show(string txt, string[] btcap, DlgResult result = null)
    {
        inst.ShowInstance(txt, btcap, result);
    }

    public static void ShowSpecial(string headline, string txt, string background, string[] btcap, DlgResult result = null)
    {
        inst.ShowSpecialInstance(headline, txt, background, btcap, result);
    }

    /// <summary>
    /// Cancel is listed first and OK second; the result each button reports comes from its object
    /// name.
    /// </summary>
    public static void ShowConfirm(string txt, DlgResult result = null)
    {
        inst.ShowInstance(txt, new string[2]
        {
            "caption_cancel",
            "caption_ok"
        }, result);
    }

    public void CancelDialog()
    {
        CloseDialogResult(-1);
    }

    /// <summary>
    /// The window closes and the pause state is restored before the callback runs. After the
    /// callback, the game-over screen is shown only if ShowNextHPMessage returns false and the game
    /// is over.
    /// </summary>
    public void CloseDialogResult(int res)
    {
        CloseWindow();
        if (!isButtonDlg)
        {
            if (callback != null)
            {
                callback(res);
            }
        }
        else if (res != -1 && callback != null)
        {
            callback(res);
        }
        if (!MessageControl.ShowNextHPMessage() && GameOverControl.inst != null && GameOverControl.inst.gameover)
        {
            GameOverControl.inst.ShowGameover();
        }
    }

    /// <summary>
    /// The result comes from the clicked button's name: "btCenter" gives 0, otherwise the text
    /// after the first two characters is parsed, so a name like "xx2" gives 2. A name that does not
    /// parse gives 0.
    /// </summary>
    public void CloseDialog()
    {
        UIButton uIButton = UIButton.current;
        if (uIButton.name == "btCenter")
        {
            CloseDialogResult(0);
        }
        else if (int.TryParse(uIButton.name.Substring(2), out var result))
        {
            CloseDialogResult(result);
        }
        else
        {
            CloseDialogResult(0);
        }
    }

    public void CloseWindow()
    {
        if (!string.IsNullOrEmpty(sndClose))
        {
            MasterAudio.PlaySound(sndClose);
        }
        window.SetActive(value: false);
        // Puts back the pause state saved by the last ShowInstance.
        if (TimeController.inst != null)
        {
            TimeController.inst.Paused = wasPaused;
        }
    }
}
