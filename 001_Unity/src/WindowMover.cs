/*
 * Lets the player drag a window by this handle. Hovering swaps the cursor, each drag delta is
 * added to the target's local position, and releasing stores that position in persistent settings.
 * A double-click puts the window back at originalpos. RestorePos and SavePos read or write either
 * the window slot or the help slot.
 */
using UnityEngine;

public class WindowMover : MonoBehaviour {
    public GameObject tomove;

    private bool dragactive;

    /// <summary>
    /// Transform of tomove, cached at drag start or on restore and save.
    /// </summary>
    private Transform ct;


    public Vector3 originalpos = new Vector3(0, 160f);

    private void OnHover(bool isin) {
        if (GlobalCursorControl.inst != null) {
            GlobalCursorControl.CursorData cd;

            if (isin)
                cd = GlobalCursorControl.inst.hoverCursor;
            else
                cd = GlobalCursorControl.inst.defaultCursor;

            Cursor.SetCursor(cd.tex, cd.hotspot, CursorMode.Auto);
        }
    }

    private void OnDragStart() {

        if (tomove != null) {
            ct = tomove.transform;
            dragactive = true;
        }
    }

    private void OnDrag(Vector2 delta) {
        // Deltas are applied only between a drag start that found a target and the drag end.
        if (dragactive) {
            Vector3 diff = new Vector3(delta.x, delta.y);
            ct.localPosition += diff;
        }
    }

    private void OnDragEnd() {
        dragactive = false;
        // Uses the default argument, so dragged positions are always saved to the window slot,
        // never to the help slot.
        SavePos();
    }

    private void OnDoubleClick() {
        if (tomove != null) {

            // This reset is not saved; it persists only after the next drag.
            tomove.transform.localPosition = originalpos;
        }
    }

    public void RestorePos(bool winpos = true) {
        if (tomove != null) {
            ct = tomove.transform;
            if (winpos)
                ct.localPosition = PersistentDataController.general.winpos;
            else
                ct.localPosition = PersistentDataController.general.helppos;
        }
    }

    public void SavePos(bool winpos = true) {
        if (tomove != null) {
            ct = tomove.transform;
            if (winpos)
                PersistentDataController.general.winpos = ct.localPosition;
            else
                PersistentDataController.general.helppos = ct.localPosition;
        }
    }
}
