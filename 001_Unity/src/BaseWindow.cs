using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Describes a default game window that can be toggled using the keyboard manager. Also implements global bindings
/// that need to have access to a window.
/// </summary>
public class BaseWindow : MonoBehaviour {
	
	/// <summary>
	/// The actual window object.
	/// </summary>
	public GameObject win;
	
	/// <summary>
	/// The close button.
	/// </summary>
	public UIButton btClose;

    /// <summary>
    /// The move buttob.
    /// </summary>
    public WindowMover btMove;
	
	/// <summary>
	/// The display name. A translation ID this time.
	/// </summary>
	public string intcap;

    /// <summary>
    /// The help button. If left empty and intcap is empty no help will be shown.
    /// </summary>
    public UIButton btHelp;

	/// <summary>
	/// If true, the window is open.
	/// </summary>
	protected bool vis = false;
	
	/// <summary>
	/// Gets a value indicating whether this window is visible.
	/// </summary>
	/// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
	public bool IsVisible { 
		get { 
			return vis; 
		}
		// Setting the same value does nothing, so Show and Hide side effects only happen on a real
		// change.
		set
		{
			//Any new state?
			if(value == vis)
				return;

			//Yes, set it
			if(value)
				this.Show();
			else
				this.Hide();
		}
	}
	
	/// <summary>
	/// Windows always start hidden; subclasses must call base.Start to get their button bindings.
	/// </summary>
	protected virtual void Start ()
	{
		//Hide
		Hide();
		
		//Register with bt
		if(btClose != null)
			EventDelegate.Add(btClose.onClick, OnBtClose);
		else if(name != "PauseWindow")
			Debug.LogWarning("WindowController " + name + ": No CloseButton Defined", this.gameObject);
			
		//Own setup in module
		if(btMove != null)
			btMove.tomove = win;

		// The help key is intcap, so the help button only makes sense when intcap is set.
		if(btHelp != null)
			EventDelegate.Add(btHelp.onClick, OnBtHelp);
	}
	
	/// <summary>
	/// Called when the close button is pressed.
	/// </summary>
	public virtual void OnBtClose()
	{
		// Closing puts back the default cursor in case a window changed it.
		Hide();

		//Reset the cursorr
        if(GlobalCursorControl.inst != null)
            Cursor.SetCursor(GlobalCursorControl.inst.defaultCursor.tex, GlobalCursorControl.inst.defaultCursor.hotspot, CursorMode.Auto);
	}

	public virtual void OnControllerUpdate()
	{
		// The mouse cursor is hidden while a controller is in use.
		Cursor.visible = !InputControl.ControllerActive;
	}

    /// <summary>
    /// Called when the help button is pressed
    /// </summary>
    public virtual void OnBtHelp()
    {
        WindowMCP.inst.helpwin.ShowHelp(intcap);
    }
	
	/// <summary>
	/// Show the window hooking it into the terminal
	/// </summary>
	public virtual void Show()
	{
		// Showing a window that is already open only refreshes the cursor; the notification and
		// position restore are skipped.
		if(!vis)
		{
			//Notify
			if(WindowMCP.iface != null)
				WindowMCP.iface.ShowingWindow(this);
				
			//Restore Previous Pos
			if(btMove != null)
				btMove.RestorePos();
			
			//Set
			win.SetActive(true);
			vis = true;

			//Hide Editor Buttons
			if(!Application.isEditor)
			{
				//Find Objects
				GameObject[] goa = GameObject.FindGameObjectsWithTag("EditorOnly");
				// Outside the editor, every object tagged EditorOnly is switched off whenever any
				// window opens.
				if(goa != null && goa.Length > 0)
				{
					foreach(GameObject go in goa)
					{
						go.SetActive(false);
					}
				}
			}
		}
		//Ensure cursor state
		OnControllerUpdate();
	}
	
	protected virtual void Update()
	{
		//Controller help
		if(IsVisible && InputControl.ControllerActive && cInput.GetKeyDown("ControllerHelp"))
			OnBtHelp();
	}
	
	/// <summary>
	/// This informs WindowMCP of all windows hidden. It is used if a manager class needs to hide windows but needs to know
	/// what was actually hidden.
	/// </summary>
	protected virtual void ReportWindowHidden()
	{
		// Only the first call after a show notifies and saves the position; the vis flag keeps it
		// from running twice.
		if(vis)
		{
			//Notify
			if(WindowMCP.iface != null)
				WindowMCP.iface.HidingWindow(this);
				
			//Store last Pos
			if(btMove != null)
				btMove.SavePos();
				
			//Set
			vis = false;
		}
	}

	/// <summary>
	/// Hide the window 
	/// </summary>
	public virtual void Hide()
	{
		// The report is made before deactivating, while vis still says the window is open.
		ReportWindowHidden();
		win.SetActive(false);
	}
}
