/*
 * Shows the game clock from a TimeController and lets the player pick its speed with buttons.
 * LateUpdate refreshes the date label, highlights the button of the current state and fills the
 * hour sprite. Clicks set Speed directly or step it through the toggle button.
 */
using UnityEngine;
using System;

public class TimeSpeedController : MonoBehaviour {

	public UIButton btPause;
	public UIButton btNormal;
	public UIButton btFF;
	public UIButton btToggle;
	
	public UILabel lblDate;
	public UISprite hourDisplay;
	
	public Color btDefColor;
	public Color btSelColor;
	
	public TimeController tc;
	
	DateTime lastDisp = new DateTime();
	
	// Use this for initialization
	void Start () {
		if (btPause!=null) {
			EventDelegate.Add(btPause.onClick,SetButtonSpeed);
			EventDelegate.Add(btNormal.onClick,SetButtonSpeed);
			EventDelegate.Add(btFF.onClick,SetButtonSpeed);
		}
		if (btToggle!=null)
			EventDelegate.Add(btToggle.onClick,ToggleSpeed);
		// In network games the pause and speed buttons are hidden; the toggle button stays.
		if (IndustryModel.Tool.NetworkTools.IsNetworkGame)
		{
			btPause.gameObject.SetActive(false);
			btNormal.gameObject.SetActive(false);
			btFF.gameObject.SetActive(false);
		}
	}
	
	void LateUpdate () {
		// The label is rebuilt only when the date changes, using the localized date format and
		// culture.
		if (tc.CurrentTime.Date != lastDisp.Date) {
			lblDate.text = tc.CurrentTime.ToString(IndustryModel.Loca.Get("dateformat"),IndustryModel.Loca.GetCulture());
			lastDisp = tc.CurrentTime;
		}
		SetDefColor(btPause, tc.Paused ? btSelColor : btDefColor);
		SetDefColor(btNormal, (!tc.Paused && tc.Speed==1) ? btSelColor : btDefColor);
		SetDefColor(btFF, (!tc.Paused && tc.Speed==2) ? btSelColor : btDefColor);
		
		// Fraction of the day gone, e.g. 18:00 gives 1080 / 1440 = 0.75.
		float totalMin = tc.CurrentTime.Hour * 60 + tc.CurrentTime.Minute;
		float percentageOfDay = totalMin / (60 * 24);
		hourDisplay.fillAmount = percentageOfDay;
	}
	
	private void ToggleSpeed() {
		tc.Speed++;
	}
	
	private void SetButtonSpeed() {
		if (UIButton.current==btPause) 
			tc.Speed = 0;
		else if (UIButton.current==btNormal) 
			tc.Speed = 1;
		else 
			tc.Speed = 2;
	}
	
	private void SetDefColor( UIButton bt, Color c) {
		// Colors are applied only when they change, since this runs every frame.
		if (bt.defaultColor!=c) {
			bt.defaultColor = c;
			bt.UpdateColor(true);
		}
	}
}
