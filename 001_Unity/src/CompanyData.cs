/*
 * Lets the player rename the company and its parent and edit the parent's logo. Show builds a
 * working Logo from the parent's logo and reads its set number. The option buttons cycle through
 * logo sets, the element switch picks one of three parts or the background, and the color switch
 * assigns a palette index to that element. Accept writes the names and the logo back and refreshes
 * the display; Discard only hides the window.
 */
using UnityEngine;
using System;
using IndustryModel.Data;
using IndustryModel.Tool;

/// <summary>
/// Shows the company data such as name and logo.
/// </summary>
public class CompanyData : CompanyWindow {
	
	public UIInput inpName;
	public UIInput inpMainCompName;

	public UIMultiSwitch msElement;
	public UIMultiSwitch msColor;

	//Sprites
	public UISprite[] spShow;
	public UISprite[] spEdit;
	
	//Options
	public UIButton btPrevOption;
	public UIButton btNextOption;

	public UIButton btDiscard;
	public UIButton btAccept;

    //Series
    public LogoGenerator logogen;

    #region variables
    /// <summary>
    /// The number of logo sets the option buttons cycle through, counting from 1 up to this value.
    /// </summary>
    public int logosetcount = 13;
	
	Logo logo;
	int clogoset = 1;
	#endregion

	#region color defintion
	
	/// <summary>
	/// The palette that the color numbers stored in a logo index into. Its length sets how many
	/// choices the color switch offers.
	/// </summary>
	public static Color[] cols = 
	{
		new Color(0f, 0f, 0f),
        new Color(0.34117648f, 0.34117648f, 0.34117648f),
		new Color(0.627451f, 0.627451f, 0.627451f),
		new Color(1,1,1),
		new Color(0.16470589f, 0.29411766f, 0.84313726f),
		new Color(0.11372549f , 0.4117647f , 0.078431375f),
		new Color(0.5058824f , 0.2901961f , 0.09803922f),
        new Color(0.5058824f, 0.14901961f, 0.7529412f),
        new Color(0.6156863f, 0.6862745f, 1),
        new Color(0.5058824f, 0.77254903f, 0.47843137f),
        new Color(0.9137255f, 0.87058824f, 0.73333335f),
        new Color(0.6784314f, 0.13725491f, 0.13725491f),
        new Color(0.16078432f, 0.8156863f, 0.8156863f),
        new Color(1, 0.93333334f, 0.2f),
        new Color(1, 0.57254905f, 0.2f),
        new Color(1, 0.8039216f, 0.9529412f)
    };

	#endregion

	protected override void Start ()
	{
		base.Start();

        //Bind buttons
        EventDelegate.Add(btAccept.onClick, HandleAcceptClick);
        EventDelegate.Add(btDiscard.onClick, HandleDiscardClick);

        EventDelegate.Add(btPrevOption.onClick, HandleOptionClick);
        EventDelegate.Add(btNextOption.onClick, HandleOptionClick);

        //Setup Multiswitch
        string[] sab = new string[cols.Length];
        // One language key per palette entry, for example "logodesign_col_0" for index 0.
        for (int i = 0; i < cols.Length; i++)
            sab[i] = "logodesign_col_" + i;

        //Binds
        msColor.elements = sab;
		EventDelegate.Add(msColor.onChange, OnColorChange);
		EventDelegate.Add(msElement.onChange, OnElementChange);
	}

    public override void SetCompany(Company newcomp)
    {
        base.SetCompany(newcomp);

        //Update Logo
        logogen.UpdateCompanyLogo(newcomp.parent.logo);
    }

	void OnColorChange()
	{
		// Element values 0 to 2 are the three logo parts, and 3 is the background.
		switch(msElement.Value)
		{
		case 0:
			logo.part1col = msColor.Value;
			break;
		case 1:
			logo.part2col = msColor.Value;
			break;
		case 2:
			logo.part3col = msColor.Value;
			break;
		case 3:
			logo.bgcol = msColor.Value;
			break;
		}
		
		//Apply
		SetLogo(spShow, logo);
		SetLogo(spEdit, logo, msElement.Value);
	}

	void OnElementChange()
	{
		SetLogo(spEdit, logo, msElement.Value);
		
		//Change Colors
		switch(msElement.Value)
		{
		case 0:
			msColor.Value = logo.part1col;
			break;
		case 1:
			msColor.Value = logo.part2col;
			break;
		case 2:
			msColor.Value = logo.part3col;
			break;
		case 3:
			msColor.Value = logo.bgcol;
			break;
		}
	}

	void HandleAcceptClick()
	{
		//Read Input
		cc.name = inpName.value;

		//copy logo
		cc.parent.logo.copyFrom(logo);

		//Main Name
		cc.parent.name = inpMainCompName.value;

		//Update
		logogen.UpdateCompanyLogo(cc.parent.logo);
		// After the data update event, network games also push the company core data through the
		// local player.
		cc.RaiseDataUpdate();

		//Update Pic
		if(NetworkTools.IsNetworkGame)
			DormeZaNetworkManager.MyPlayer.SetCompanyCoredata();

		//Hide
		Hide();
	}
	
	void HandleDiscardClick()
	{
		//simply quit
		Hide();
	}

	void HandleOptionClick()
	{
		//Which Way?
		int direction = 1;
		// Only the previous button counts down. With 13 sets, going up from 13 wraps to 1 and
		// going down from 1 wraps to 13; a set of 0 goes to 1 or 13.
		if(UIButton.current == btPrevOption)
			direction = -1;
		
		//Count up or down
		if(clogoset + direction > logosetcount)
			clogoset = 1;
		else if(clogoset + direction < 1)
			clogoset = logosetcount;
		else
			clogoset += direction;
		
		//Create Logo
		logo.part1 = string.Format("logo1_{0:D2}", clogoset);
		// Set numbers are padded to two digits, so set 7 gives "logo2_07".
		logo.part2 = string.Format("logo2_{0:D2}", clogoset);
		logo.part3 = string.Format("logo3_{0:D2}", clogoset);
		
		//Apply
		SetLogo(spShow, logo);
		SetLogo(spEdit, logo, msElement.Value);
	}

	void SetLogo(UISprite[] sp, Logo l, int selElement = -1)
	{
		// Needs at least three sprites for the parts. If there are exactly four, the fourth takes
		// the background color.
		if(sp == null || sp.Length < 3)
			throw new NotSupportedException("Logo Sprite needs 3 elements");
		
		//Applt which?
		sp[0].spriteName = l.part1;
		sp[1].spriteName = l.part2;
		sp[2].spriteName = l.part3;
		
		//Set Colors
		sp[0].color = cols[l.part1col];
		sp[1].color = cols[l.part2col];
		sp[2].color = cols[l.part3col];

		if(sp.Length == 4)
			sp[3].color = cols[l.bgcol];
		
		//Reset all to normal
		if(selElement == -1)
		{
			foreach(UISprite spi in sp)
			{
				spi.alpha = 1;
			}
		}	
		else
		{
			//Just set the active Alpha
			for(int i = 0; i < 3; i++)
			{
				// With an element selected, the other two part sprites drop to half alpha and the
				// selected one stays at full alpha. The background sprite's alpha is left
				// unchanged.
				sp[i].alpha = (selElement == i) ? 1f : 0.5f;
			}
		}
	}

	public override void Show ()
	{
		base.Show();
		
		//Read into edit
		inpName.value = cc.name;
		
		//Prepare Logo data
		logo = new Logo(cc.parent.logo);
		inpMainCompName.value = cc.parent.name;
		
		//Read Current Logo Set Number
		clogoset = 0;
		// The set number comes from the last two characters of part one, so "logo1_07" gives 7. If
		// parsing fails, clogoset is 0, which the next option click turns into 1 or 13.
		int.TryParse(logo.part1.Substring(logo.part1.Length - 2, 2), out clogoset);
		
		//Apply to Display
		SetLogo(spShow, logo);
		
		//Also set element two so we see the current part
		msElement.SetCurrentValue(0);
	}

	
}
