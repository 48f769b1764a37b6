/*
 * Represents one row in the save and load list. Setting SaveFile fills the caption and the info
 * text parameters: file date and time, company name, in-game month and year, and formatted wealth.
 * Click, double click and confirmed delete are passed on to subscribers through events carrying
 * this entry. IsLast hides the separator line.
 */
using UnityEngine;
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Setup;
using IndustryModel;


// A single entry of the savegame table in the save and load window
public class SaveGameEntry : MonoBehaviour
{
	public UIButton btDelete;
	public UILabel lblCaption;
	public Translate tInfo;
	public GameObject selectedObject;
	public GameObject hrObject;
	public UICenterOn centeron;

	public delegate void ClickEvent(SaveGameEntry sender);

	public event ClickEvent EntryClicked;
	public event ClickEvent EntryDoubleClicked;
	public event ClickEvent DeleteEntry;

	private SaveGameFile f;

	public SaveGameFile SaveFile
	{
		get
		{
			return f;
		}
		set
		{
			SetFile(value);
		}
	}

	/// <summary>
	/// Being last is read from the separator's visibility, so both sides stay in step.
	/// </summary>
	public bool IsLast
	{
		get
		{
			return !hrObject.activeSelf;
		}
		set
		{
			hrObject.SetActive(!value);
		}
	}

	#region internal stuff

	private void SetFile(SaveGameFile newfile)
	{
		f = newfile;
		lblCaption.text = f.GameCaption;
		tInfo.UpdateParams(new string[] { 
			f.FileDate.ToString("d", Loca.GetCulture(string.Empty)) + " " +
			f.FileDate.ToString("t", Loca.GetCulture(""))
			, f.CompanyName, f.IngameDate.ToString("MMM yyyy", Loca.GetCulture(string.Empty)), GlobalTools.nf(f.CompanyWealth) });
	}

	void Start()
	{
		EventDelegate.Add(btDelete.onClick, AskDeleteFile);
		selectedObject.SetActive(false);
	}

	private void AskDeleteFile()
	{
		// Only result id 1 from the confirm dialog raises DeleteEntry; any other answer does
		// nothing.
		Dialog.ShowConfirm("dialog_confirmdelete", (resid) =>
		{
			// The handler is copied to a local before the null check and the call.
			ClickEvent del = DeleteEntry;
			if (resid == 1 && del != null)
			{
				del(this);
			}
		}
		);
	}

	void OnClick()
	{
		ClickEvent click = EntryClicked;
		if (click != null)
		{
			click(this);
		}
	}

	void OnDoubleClick()
	{
		ClickEvent click = EntryDoubleClicked;

		if (click != null)
		{
			click(this);
		}
	}

	/// <summary>
	/// With a controller, hovering centers the list on this entry so the selection stays in view.
	/// </summary>
	public void OnHover(bool isin)
	{
		if (InputControl.ControllerActive && isin)
		{
			centeron.CenterOnAdv(transform);
		}
	}

	#endregion

	#region item API

	/// <summary>
	/// Sets if the entry is selected or not.
	/// </summary>
	public void Select(bool doit)
	{
		selectedObject.SetActive(doit);
	}

	#endregion

}
