/*
 * Opens an on-screen keyboard for a text input when it is hovered while a controller is active,
 * appending typed characters and handling commands: 0 restores the text from before opening, 1
 * keeps it, 2 deletes the last character, 3 clears it.
 */
using UnityEngine;

public class ShowOnscreenKeyboard : MonoBehaviour
{
    public UIInput target;
    public bool useCancelIn;

    string before;
    bool cancelin;
    public void OnHover(bool isin)
    {
        // After command 0 or 1 with useCancelIn set, the next hover-in is consumed once instead of
        // reopening the keyboard.
        if (isin && cancelin)
        {
            cancelin = false;
            return;
        }
        if (isin && InputControl.ControllerActive)
        {
            before = target.value;
            OnscreenKeyboard.Show(AddChar, Command);
            return;
        }
    }


    void AddChar(string s)
    {
        target.value += s;
    }

    void Command(int which)
    {
        switch (which)
        {
            case 0:
                if (useCancelIn)
                {
                    cancelin = true;
                }
                target.value = before;
                return;
            case 1:
                if (useCancelIn)
                {
                    cancelin = true;
                }
                return;
            case 2:
                if (!string.IsNullOrEmpty(target.value))
                {
                    target.value = target.value.Substring(0, target.value.Length - 1);
                }
                return;
            case 3:
                target.value = string.Empty;
                return;
        }
    }
}
