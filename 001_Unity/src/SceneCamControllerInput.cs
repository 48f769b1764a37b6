/*
 * Reads camera input every frame and writes it into the ciControl of the assigned SceneCamControl,
 * which consumes those values in its own Update. For planar movement, hover flags in extControl,
 * set by SceneCamHoverTrigger, override axis input; otherwise cInput axes are read under names
 * prefixed with "Controller" when a controller is active. While input is blocked, all four control
 * values are zeroed, so the camera eases to a stop instead of keeping the last input. It also
 * locks the cursor while a joystick axis moves and passes a controller confirm press to the
 * hovered UI object as an OnClick message.
 */
using UnityEngine;

public class SceneCamControllerInput : MonoBehaviour {
    // Enable/Disable input reading of the device
    public bool inputActive = true;

    // The camera control component
    public SceneCamControl scc;

    public SceneCamControl.Control hoverControl;

    // Axis input values
    public float AxisMoveNS;
    public float AxisMoveEW;
    public float AxisRotate;

    // Store input received by buttonhover
    [System.Serializable]
    public struct ButtonHoverControl {
        public bool moveEast;
        public bool moveWest;
        public bool moveNorth;
        public bool moveSouth;
    }
    public ButtonHoverControl extControl;

    // Singleton instance
    public static SceneCamControllerInput inst;

    void Start() {
        Debug.Log("SCCI: Starting");
        // Stays null until the first Start runs, and the last instance to start replaces any
        // earlier one.
        inst = this;
    }

    /// <summary>
    /// True only in controller mode and only while at least one of the seven joystick axes is
    /// non-zero.
    /// </summary>
    bool XBCControllerAxisActive {
        get { return InputControl.ControllerActive
                && (Input.GetAxis("Joy1 Axis 1") != 0.0
                    || Input.GetAxis("Joy1 Axis 2") != 0.0
                    || Input.GetAxis("Joy1 Axis 3") != 0.0
                    || Input.GetAxis("Joy1 Axis 4") != 0.0
                    || Input.GetAxis("Joy1 Axis 5") != 0.0
                    || Input.GetAxis("Joy1 Axis 6") != 0.0
                    || Input.GetAxis("Joy1 Axis 7") != 0.0 );
        }
    }

    void Update() {
        try {
            // No input when screenlocked, when input is inactive, when inputHasFocus in a text field
            // and when no camera control is assigned
            if (UICamera.inputHasFocus || !inputActive || scc == null || WindowMCP.ScreenLocked) {
                // extControl is not cleared here, so hover flags still set apply again once input
                // resumes.
                if (scc != null) {
                    scc.ciControl.moveNorthSouth = 0f;
                    scc.ciControl.moveEastWest = 0f;
                    scc.ciControl.zoomAmount = 0f;
                    scc.ciControl.rotate = 0f;
                }
                Cursor.lockState = CursorLockMode.None;
                return;
            }

            // With a controller active, this reads "ControllerCamNorthSouth"; otherwise it reads
            // "CamNorthSouth".
            AxisMoveNS = cInput.GetAxis((InputControl.ControllerActive ? "Controller" : string.Empty) + "CamNorthSouth");
            AxisMoveEW = cInput.GetAxis((InputControl.ControllerActive ? "Controller" : string.Empty) + "CamEastWest");
            AxisRotate = cInput.GetAxis((InputControl.ControllerActive ? "Controller" : string.Empty) + "CamRotate");

            // The cursor stays locked only while a stick moves and is released on the first idle
            // frame. The UI scheme is switched to Controller but not switched back here.
            if (XBCControllerAxisActive) {
                Cursor.lockState = CursorLockMode.Locked;
                UICamera.currentScheme = UICamera.ControlScheme.Controller;
            } else {
                Cursor.lockState = CursorLockMode.None;
            }

            // First, test extended control
            if (extControl.moveNorth) {
                // North wins when both north and south are set, and a hover always drives at full
                // deflection, plus or minus 1.
                scc.ciControl.moveNorthSouth = 1f;
            } else if (extControl.moveSouth) {
                scc.ciControl.moveNorthSouth = -1f;
            } else if (InputControl.ControllerActive) {
                scc.ciControl.moveNorthSouth = cInput.GetAxis("ControllerCamNorthSouth");
            } else {
                scc.ciControl.moveNorthSouth = cInput.GetAxis("CamNorthSouth");
            }

            if (extControl.moveEast) {
                scc.ciControl.moveEastWest = 1f;
            } else if (extControl.moveWest) {
                scc.ciControl.moveEastWest = -1f;
            } else if (InputControl.ControllerActive) {
                scc.ciControl.moveEastWest = cInput.GetAxis("ControllerCamEastWest");
            } else {
                scc.ciControl.moveEastWest = cInput.GetAxis("CamEastWest");
            }


            if (InputControl.ControllerActive == false) {
                scc.ciControl.rotate = cInput.GetAxis("CamRotate");
            } else scc.ciControl.rotate = cInput.GetAxis("ControllerCamRotate");


            if (InputControl.ControllerActive == false) {
                scc.ciControl.zoomAmount = cInput.GetAxis("ZoomCamera");
            } else scc.ciControl.zoomAmount = cInput.GetAxis("ControllerZoomCamera");

            // Only in controller mode does the confirm key click whatever is hovered, and the
            // object named "UserInterface" is excluded.
            if (InputControl.ControllerActive && cInput.GetKeyDown("ControllerOk")) {
                if (UICamera.hoveredObject != null && UICamera.hoveredObject.name != "UserInterface") {
                    UnityEngine.Debug.Log("Sending OnClick Message to " + UICamera.hoveredObject.name, UICamera.hoveredObject);
                    UICamera.currentTouchID = -1;
                    // RequireReceiver makes Unity log an error when the hovered object has no
                    // OnClick handler. The touch id is -1 during the message and 0 after it.
                    UICamera.hoveredObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                    UICamera.currentTouchID = 0;
                } else {
                    Debug.Log("Nothing hovered right now");
                }
            }
        } catch (System.Exception e) {
            // The exception is logged and swallowed, so ciControl keeps whatever was written
            // before the throw until the next frame.
            Debug.LogException(e);
        }
    }
}
