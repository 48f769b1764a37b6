/*
 * Switches windows on controller tab input. Each frame, the left or right tab key opens the window
 * named by its action string.
 */
using System;
using UnityEngine;

public class XBCTabToggle : MonoBehaviour {
    public string TabRightAction;
    public string TabLeftAction;

    private bool rightok;
    private bool leftok;

    void OnEnable() {
        // Checked once on enable, so a change to an action string takes effect only after the
        // component is re-enabled.
        rightok = !String.IsNullOrEmpty(TabRightAction);
        leftok = !String.IsNullOrEmpty(TabLeftAction);
    }


    void Update() {
        if(leftok && cInput.GetKeyDown("ControllerNavTabLeft")) {
            WindowMCP.inst.ShowWindow(TabLeftAction);
        }
        if (rightok && cInput.GetKeyDown("ControllerNavTabRight")) {
            WindowMCP.inst.ShowWindow(TabRightAction);
        }
    }
}
