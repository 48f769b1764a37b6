using UnityEngine;

/// <summary>
/// One key binding row of the settings window: the cInput action, and its primary and alternative
/// key as button texts. A click on a button lets cInput wait for the new key of that slot.
/// </summary>
public class KeyEntry : MonoBehaviour
{
	public Translate tCaption;
	public UIButton btMain;
	public UIButton btAlt;
	public UILabel lblMain;
	public UILabel lblAlt;

	/// <summary>
	/// cInput's index of the action.
	/// </summary>
	private int index;

	/// <summary>
	/// A debug binding: the row is only shown while the console is active.
	/// </summary>
	private bool consoleOnly;

	private bool wasScanning;

	void Start()
	{
		EventDelegate.Add(btMain.onClick, HandleMainClick);
		EventDelegate.Add(btAlt.onClick, HandleAltClick);
	}

	void HandleMainClick()
	{
		ChangeKey(1, lblMain);
	}

	void HandleAltClick()
	{
		ChangeKey(2, lblAlt);
	}

	/// <summary>
	/// slot 1 is the primary key, 2 the alternative one.
	/// </summary>
	void ChangeKey(int slot, UILabel lbl)
	{
		if (cInput.scanning)
			return;
		cInput.ChangeKey(index, slot);
		lbl.text = IndustryModel.Loca.Get("settings_key_wait");
	}

	void Update()
	{
		// Every row refreshes when a key change ends, as cInput may have taken the key from another
		// action.
		if (wasScanning && !cInput.scanning)
			UpdateBtTexts();
		wasScanning = cInput.scanning;
	}

	/// <summary>
	/// Binds the row to cInput's action i. Scrolling over its buttons scrolls sv; skip marks a debug
	/// binding.
	/// </summary>
	public void SetKey(int i, UIScrollView sv, bool skip)
	{
		index = i;
		consoleOnly = skip;
		tCaption.LangKey = "settings_key_" + cInput.GetText(i);
		UIEventListener.Get(btMain.gameObject).onScroll += (go, delta) => sv.Scroll(delta);
		UIEventListener.Get(btAlt.gameObject).onScroll += (go, delta) => sv.Scroll(delta);
		UpdateBtTexts();
	}

	public void UpdateBtTexts()
	{
		lblMain.text = cInput.GetText(index, 1);
		lblAlt.text = cInput.GetText(index, 2);
	}

	/// <summary>
	/// Shows a debug binding only while the console is active (v); other rows always show.
	/// </summary>
	public void UpdateVis(bool v)
	{
		gameObject.SetActive(!consoleOnly || v);
	}
}
