using System.Collections.Generic;

/// <summary>
/// A TooltipForward that also relays hover events to the onHover delegates, with current and over
/// set while they run.
/// </summary>
public class HoverForward : TooltipForward
{
	public List<EventDelegate> onHover = new List<EventDelegate>();

	protected override void OnHover(bool enter)
	{
		base.OnHover(enter);
		if(current == null)
		{
			current = this;
			over = enter;
			EventDelegate.Execute(onHover);
			current = null;
		}
	}
}
