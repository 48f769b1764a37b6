/*
 * Rotates two clock hands about the local forward axis from an hours value and a minutes value.
 * The values come from the system clock every frame when useSystemTime is set, or from Inspector
 * edits otherwise. The script also runs in edit mode.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class MiniClockScript : MonoBehaviour {

    public float hours;
    public float minutes;

    public Transform hoursObject;
    public Transform minutesObject;

    public bool useSystemTime;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (useSystemTime) {
            var cdt = DateTime.Now;
            // The hours include fractional minutes and seconds, so at 15:30:00 hours is 3.5 and
            // minutes is 30.
            hours = (cdt.Hour % 12) + (cdt.Minute / 60f) + (cdt.Second / 3600f);
            minutes = cdt.Minute + (cdt.Second / 60f);
            UpdateClockPosition();
        }
	}

    void UpdateClockPosition() {
        // Each hour is 30 degrees and each minute 6, so 3.5 hours turns the hand 105 degrees; a
        // missing hand is skipped.
        if (hoursObject != null)
            hoursObject.localRotation = Quaternion.AngleAxis(hours * 30f,Vector3.forward);
        if (minutesObject != null)
            minutesObject.localRotation = Quaternion.AngleAxis(minutes * 6f, Vector3.forward);
    }

    /// <summary>
    /// Applies Inspector edits straight away, even when useSystemTime is off.
    /// </summary>
    void OnValidate() {
        UpdateClockPosition();
    }
}
