/*
 * Switches the UI between mouse and gamepad control and defines the game's cInput key and axis
 * bindings. The ControllerActive setter pushes the mode to every UICamera, shows the cursor again
 * on leaving controller mode and notifies open windows. Start fills in bindings only when cInput
 * has none and routes NGUI's axis lookup through cInput. Update switches to controller mode on
 * joystick button 0 and back to mouse mode on a left click. ActivateController delays the NGUI
 * scheme change to the end of the frame, and ControllerButton reports gamepad presses only in
 * controller mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InputControl : MonoBehaviour
{
    /// <summary>
    /// Static, so every InputControl instance and every static caller shares one mode.
    /// </summary>
    private static bool contActive = false;
    public static bool ControllerActive
    {
        get { return contActive; }
        set
        {
            contActive = value;
            foreach (UICamera uic in UICamera.list)
            {
                uic.useController = contActive;
            }
            // Only ever makes the cursor visible; leaving controller mode with a hidden cursor
            // shows it again.
            if (!Cursor.visible && !contActive)
                Cursor.visible = true;
            if (WindowMCP.inst != null)
            {
                if (WindowMCP.inst.cwin != null)
                    WindowMCP.inst.cwin.OnControllerUpdate();
                if (WindowMCP.inst.helpwin.IsVisible)
                    WindowMCP.inst.helpwin.OnControllerUpdate();
            }
        }
    }

    void Start()
    {
        // Defaults are written only when cInput reports no defined inputs, so existing bindings
        // are kept.
        if (cInput.length == 0)
        {
            InitializeCInput();
        }

        UICamera.GetAxis = new UICamera.GetAxisFunc(cInput.GetAxis);
        UICamera.ignoreControllerInput = !contActive;
        // Assigning the field's own value still runs the setter, which applies the mode to cameras
        // and windows.
        ControllerActive = contActive;
        Debug.Log("InputControl initialized");
    }

    public static void InitializeCInput()
    {
        //[General]
        cInput.AddModifier("LeftAlt");
        cInput.AddModifier("LeftControl");
        cInput.AddModifier("RightAlt");
        cInput.AddModifier("RightControl");
        cInput.SetKey("ToggleGamespeed", "Space");

        cInput.SetKey("FieldRotateLeft", "Q");
        cInput.SetKey("FieldRotateRight", "E");
        cInput.SetKey("FieldMoveNorth", "W");
        cInput.SetKey("FieldMoveSouth", "S");
        cInput.SetKey("FieldMoveEast", "D");
        cInput.SetKey("FieldMoveWest", "A");

        cInput.SetKey("CloseWindow", "Escape");
        cInput.SetKey("Help", "F1");
        cInput.SetKey("toggleConsole", KeyCode.F9.ToString());

        cInput.SetKey("toggleVMode", "Plus");
        cInput.SetKey("toggleFreecam", "Hash");

        cInput.SetKey("SetSpeed0", "Alpha0");
        cInput.SetKey("SetSpeed1", "Alpha1");
        cInput.SetKey("SetSpeed2", "Alpha2");

        // Either shift key triggers the action, as primary and secondary input.
        cInput.SetKey("PlaceAnotherUnit", "LeftShift", "RightShift");

        cInput.SetKey("ZoomIn", "Mouse Wheel Down");
        cInput.SetKey("ZoomOut", "Mouse Wheel Up");

        // cInput takes the negative input first, so CamNorthSouth is positive while W is held and
        // negative while S is held.
        cInput.SetAxis("ZoomCamera", "ZoomIn", "ZoomOut");
        cInput.SetAxis("CamRotate", "FieldRotateRight", "FieldRotateLeft");
        cInput.SetAxis("CamNorthSouth", "FieldMoveSouth", "FieldMoveNorth");
        cInput.SetAxis("CamEastWest", "FieldMoveWest", "FieldMoveEast");


        //[Controller]
        cInput.SetKey("ControllerFieldRotateLeft", "Joy1 Axis 1+");
        cInput.SetKey("ControllerFieldRotateRight", "Joy1 Axis 1-");
        cInput.SetKey("ControllerFieldMoveNorth", "Joy1 Axis 5-");
        cInput.SetKey("ControllerFieldMoveSouth", "Joy1 Axis 5+");
        cInput.SetKey("ControllerFieldMoveEast", "Joy1 Axis 4+");
        cInput.SetKey("ControllerFieldMoveWest", "Joy1 Axis 4-");

        cInput.SetAxis("ControllerCamRotate", "ControllerFieldRotateLeft", "ControllerFieldRotateRight");
        cInput.SetAxis("ControllerCamNorthSouth", "ControllerFieldMoveSouth", "ControllerFieldMoveNorth");
        cInput.SetAxis("ControllerCamEastWest", "ControllerFieldMoveWest", "ControllerFieldMoveEast");

        cInput.SetKey("ControllerZoomIn", Keys.XboxLStickDown);
        cInput.SetKey("ControllerZoomOut", Keys.XboxLStickUp);

        cInput.SetAxis("ControllerZoomCamera", "ControllerZoomIn", "ControllerZoomOut");

        cInput.SetKey("ControllerCancel", Keys.XboxB);
        cInput.SetKey("ControllerOk", Keys.XboxA);
        cInput.SetKey("ControllerHelp", Keys.XboxY);
        cInput.SetKey("ControllerMainMenu", Keys.XboxTriggerRight);

        cInput.SetKey("ControllerNavUp", Keys.XboxDPadUp, Keys.XboxRStickUp);
        cInput.SetKey("ControllerNavDown", Keys.XboxDPadDown, Keys.XboxRStickDown);
        cInput.SetKey("ControllerNavLeft", Keys.XboxDPadLeft, Keys.XboxRStickLeft);
        cInput.SetKey("ControllerNavRight", Keys.XboxDPadRight, Keys.XboxRStickRight);

        cInput.SetKey("ControllerNavTabLeft", Keys.XboxBumperLeft);
        cInput.SetKey("ControllerNavTabRight", Keys.XboxBumperRight);

        // The same X button feeds both actions; PlacedBuilding reads the rotate action only while
        // its building is being placed.
        cInput.SetKey("ControllerToggleGamespeed", Keys.XboxX);
        cInput.SetKey("ControllerRotateBuilding", Keys.XboxX);
        cInput.SetKey("ControllerMultiplayer", Keys.Xbox1TriggerLeft);

        cInput.SetAxis("NavigateV", "ControllerNavDown", "ControllerNavUp", 50f);
        cInput.SetAxis("NavigateH", "ControllerNavLeft", "ControllerNavRight", 50f);
    }

    void Update()
    {
        if (!ControllerActive)
        {
            // Controller mode begins with the first press of joystick button 0 while in mouse
            // mode.
            if (Input.GetKeyDown(KeyCode.Joystick1Button0))
            {
                ControllerActive = true;
                StartCoroutine(ActivateController());
            }
        }
        else
        {
            // A left click leaves controller mode at once, whereas entering it waits in
            // ActivateController.
            if (Input.GetMouseButtonDown(0))
            {
                ControllerActive = false;
                UICamera.ignoreControllerInput = true;
                UICamera.currentScheme = UICamera.ControlScheme.Mouse;
            }
        }
    }

    private IEnumerator ActivateController()
    {
        // Waits until the end of the current frame, so NGUI handles the frame in which the mode
        // changed under the previous scheme.
        yield return new WaitForEndOfFrame();
        UICamera.ignoreControllerInput = false;
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        if (UIKeyNavigation.list.size > 0)
        {
            // A start target is chosen only when nothing navigable is hovered; the buffer can hold
            // null slots, and without a break the last entry marked startsSelected wins.
            if (UICamera.hoveredObject == null || UICamera.hoveredObject.GetComponent<UIKeyNavigation>() == null)
            {
                foreach (UIKeyNavigation kn in UIKeyNavigation.list.buffer)
                {
                    if (kn != null && kn.startsSelected)
                    {
                        UICamera.hoveredObject = kn.gameObject;
                    }
                }
            }
        }
    }

    public static bool ControllerButton(string which)
    {
        // Returns false in mouse mode even if the button is pressed.
        if (!ControllerActive)
            return false;
        return cInput.GetButtonDown(which);
    }
}
