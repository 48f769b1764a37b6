using UnityEngine;
using System.Collections.Generic;

public class TooltipForward : MonoBehaviour
{
  /// <summary>
  /// Relays tooltip events to the onTooltip delegates. The null check on current keeps a nested
  /// call during the event from running again.
  /// </summary>
  protected virtual void OnTooltip(bool enter)
  {
    if (current == null)
    {
      current = this;
      over = enter;
      EventDelegate.Execute(this.onTooltip);
      current = null;
    }
  }

  protected virtual void OnHover(bool enter)
  {
    // While the screen is locked the cursor does not change.
    if (WindowMCP.ScreenLocked)
        return;
    if(enter)
    {
      GlobalCursorControl.SetHover();
    }
    else
    {
      GlobalCursorControl.SetDef();
    }
  }

  /// <summary>
  /// Current subscriber. Only set while the event is running.
  /// </summary>

  static public TooltipForward current;

  /// <summary>
  /// Whether the mouse (or the simulated one via the controller) is over the subscriber.
  /// </summary>

  static public bool over;

  /// <summary>
  /// List of delegates subscribed to this event.
  /// </summary>
  public List<EventDelegate> onTooltip = new List<EventDelegate>();
}
