using UnityEngine;

using Steamworks;

/// <summary>
/// Uses Steam's gamepad text entry for an input field. The component turns itself off when
/// Steamworks is not ready.
/// </summary>
public class ShowSteamInput : MonoBehaviour
{
    public UIInput watcher;
    public bool visible;

    // Use this for initialization
    void Awake()
    {
        if (!SteamWorks.Ready)
        {
            Debug.Log("Steamworks is NOT ready, deactivating");
            enabled = false;
            return;
        }
        visible = false;
    }


    void Update()
    {
        // While the Steam input is open, this only polls for the entered text, at most 20
        // characters, and then writes it back into the field and takes its focus, so the dialog
        // does not open again.
        if (visible)
        {
            string val = string.Empty;
            if (SteamUtils.GetEnteredGamepadTextInput(out val, 20))
            {
                visible = false;
                watcher.value = val; ;
                watcher.isSelected = false;
            }
            return;
        }
        // The Steam dialog opens only when the watched field has focus and is also the hovered
        // object.
        if (UICamera.inputHasFocus && UICamera.hoveredObject == watcher.gameObject)
        {
            Debug.Log("Showing Steam Gamepad Input");
            SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "SaveGameName", 20, watcher.value);
            visible = true;
        }
    }
}
