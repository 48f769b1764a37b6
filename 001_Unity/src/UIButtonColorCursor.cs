/// <summary>
/// A button colour that also shows the hover cursor while the pointer is over it.
/// </summary>
public class UIButtonColorCursor : UIButtonColor
{
	protected override void OnHover(bool isOver)
	{
		base.OnHover(isOver);
		// While the screen is locked the cursor does not change.
		if(WindowMCP.ScreenLocked)
			return;
		if(isOver)
			GlobalCursorControl.SetHover();
		else
			GlobalCursorControl.SetDef();
	}
}
