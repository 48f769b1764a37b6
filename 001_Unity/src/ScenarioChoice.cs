/*
 * Shows one scenario as a main menu tile. SetScenario fills name, goals, stored score or a
 * no-score text, image, difficulty stars and tooltip, and wires the button's click and double
 * click. A double click always starts the scenario; a click starts it with a controller and only
 * highlights it with a mouse, where controller hover also highlights. OnLocalize reapplies the
 * scenario when the language has changed.
 */
using UnityEngine;
using IndustryModel;
using IndustryModel.Setup;
using IndustryModel.Tool;


public class ScenarioChoice : MonoBehaviour
{
	public UISprite spBackground;
	public UILabel lblName;
	public UILabel lblDifficulty;
	public Translate lblScore;
	public UILabel lblDescription;
	public UISprite spImage;
	public UISprite spStar2;
	public UISprite spStar3;
	public ShowTooltip tt;

	public MainMenuScenario mms;

	private BaseScenario _scen;

	private string scoreKey;
	private UIButton bt;

	public BaseScenario Scenario
	{
		get
		{
			return _scen;
		}
		set
		{
			SetScenario(value);
		}
	}
	private string lastloca = string.Empty;

	#region events
	void OnEnable()
	{
		OnLocalize();
		// The label's configured key is kept so it can be restored after the tile has switched to
		// the no-score key.
		if (lblScore != null && lblScore.langkey != "schoice_noscore")
		{
			scoreKey = lblScore.langkey;
		}
	}

	void OnLocalize()
	{
		if (_scen != null && lastloca != Loca.lang)
		{
			SetScenario(_scen);
		}
	}
	#endregion

	#region internal stuff

	private void SetScenario(BaseScenario val)
	{
		_scen = val;
		lastloca = Loca.lang;
		lblName.text = _scen.Caption;
		if (lblDescription != null)
		{
			lblDescription.text = Loca.Get("mainmenu_scen_goals", _scen.Description);
		}
		if (lblDifficulty != null)
		{
			lblDifficulty.text = Loca.Get("mainmenu_scen_diff_medium");
		}
		// Scores are looked up by scenario id in the persistent score store.
		if (PersistentDataController.score.store.ContainsKey(val.id))
		{

			if (lblScore.langkey != scoreKey)
			{
				lblScore.langkey = scoreKey;
			}
			lblScore.UpdateParams(GlobalTools.nf(PersistentDataController.score.store[val.id]));
		}
		else
		{
			lblScore.LangKey = "schoice_noscore";
		}
		if (spImage != null)
		{
			// The image sprite name is the scenario's Image plus "-1".
			spImage.spriteName = _scen.Image + "-1";
		}
		bt = GetComponent<UIButton>();

		if (bt != null)
		{
			EventDelegate.Add(bt.onClick, HandleClick);
			// Removing before adding keeps only one double-click handler across repeated calls.
			UIEventListener.Get(bt.gameObject).onDoubleClick -= HandleDoubleClick;
			UIEventListener.Get(bt.gameObject).onDoubleClick += HandleDoubleClick;
			bt.isEnabled = true;
		}

		int medcode;
		// A numeric image name is read as difficulty: 2 medium, 3 hard, anything else easy;
		// non-numeric names leave stars, tooltip and the medium label untouched.
		if (int.TryParse(_scen.Image, out medcode))
		{
			if (tt != null)
			{
				string diff = "scenario_easy";
				switch (medcode)
				{
					case 2:
						diff = "scenario_medium";
						break;
					case 3:
						diff = "scenario_hard";
						break;
				}
				tt.showText = "[b]" + _scen.Caption + "[/b]\n" + Loca.Get(diff) + "\n" + _scen.LongDescription;
			}
			if (lblDifficulty != null)
				lblDifficulty.text = Loca.Get(medcode == 2 ? "mainmenu_scen_diff_medium" : medcode == 3 ? "mainmenu_scen_diff_hard" : "mainmenu_scen_diff_easy");
			// Stars follow the code: 3 fills both, 2 fills only the first, anything lower leaves
			// both empty.
			spStar2.spriteName = medcode >= 2 ? "star_filled" : "star_empty";
			spStar3.spriteName = medcode >= 3 ? "star_filled" : "star_empty";
		}
	}

	private void HandleDoubleClick(GameObject go)
	{
		StartScenario();
	}

	private void StartScenario()
	{
		// Without a scenario, starting and highlighting do nothing.
		if (_scen == null)
			return;
		mms.StartScenarioDirect(this);
	}

	private void Highlight()
	{
		if (_scen == null)
			return;
		mms.HighlightScenario(this);
	}


	private void HandleClick()
	{
		if (InputControl.ControllerActive)
		{
			StartScenario();
		}
		else
		{
			Highlight();
		}
	}

	public void OnHover(bool isin)
	{
		if (isin && InputControl.ControllerActive)
		{
			Highlight();
		}
	}
	#endregion
}
