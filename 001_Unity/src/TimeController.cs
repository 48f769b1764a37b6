/*
 * Drives the game clock of an IndustryModel TimeControl from Unity frames. Speed indexes
 * allSpeeds, where slot 0 pauses and slots 1 and 2 hold game seconds per real second. Those values
 * come from normalSpeeds and fastSpeeds, or from the network. Each frame advances the clock by the
 * frame time minus any delay that SyncServerTime set when a network client ran ahead. In
 * single-player games it also reads the speed keys.
 */
using UnityEngine;
using IndustryModel.Tool;
using System;

public class TimeController : MonoBehaviour {

	public Color btDefColor;
	public Color btSelColor;
	
	/// <summary>
	/// Slot 0 is pause. The other defaults equal normalSpeeds[2] and fastSpeeds[1], which are the
	/// stored speed defaults.
	/// </summary>
	public float[] allSpeeds = new float[]{0,7200,43200};
	public float[] normalSpeeds = new float[]{1800,3600,7200,10800,14400};
	public float[] fastSpeeds = new float[]{21600,43200,86400,172800};
	private int cspeed;

	private IndustryModel.Tool.TimeControl tc;

	public static TimeController inst ;

	/// <summary>
	/// Real seconds still to be withheld from the clock after a network sync found it ahead.
	/// </summary>
	private double syncdelay = 0;
	public double netSyncTolerance = 0.5; // seconds of toàlerance (and breath) before network tries to adjust time
	
	public int Speed { 
		get { return cspeed; } 
		set { SetSpeed(value); }
	}
	
	public IndustryModel.Tool.TimeControl TimeCont { 
        get { return tc; } 
        // Assigning a new TimeControl reapplies the current speed to it.
        set { tc = value; SetSpeed(cspeed); }
	}
	
	public bool Paused {
        get { return (tc != null) ? tc.Paused : false; }
        set { if (tc != null && tc.Paused != value) TogglePause(); }
	}
	
	public DateTime CurrentTime {
        get { return (tc != null) ? tc.CurrentTime : new DateTime(); }
	}
	
	// Use this for initialization
	void Start () {
		inst = this;
		ApplySpeedSettings(PersistentDataController.general.normalSpeed,PersistentDataController.general.fastSpeed);
	}
	
	// Update is called once per frame
	void Update () {
        if (tc != null && !SceneManager.loading) {
			// A delay longer than this frame absorbs the whole frame; otherwise the remainder is
			// advanced. For example, a 0.01 delay with a 0.02 s frame advances 0.01 s.
			if (syncdelay > Time.deltaTime) 
				syncdelay -= Time.deltaTime;
			else {
				tc.AdvanceTime( (float)(Time.deltaTime-syncdelay) );
				syncdelay = 0;
				}
		}
		if (!NetworkTools.IsNetworkGame && tc!=null && !EventMessage.Visible && !Dialog.Visible && !TutorialControl.Visible && !BuildMode.BuildingModeActive && !UICamera.inputHasFocus) {
			if (cInput.GetButtonDown("ToggleGamespeed") || (InputControl.ControllerActive && cInput.GetKeyDown("ControllerToggleGamespeed"))) {
				ChangeSpeed();
			}
			for (int i=0;i<=2;i++)
				if (cInput.GetButtonDown("SetSpeed"+i)) {
					Speed = i;
			}
		}
	}
	
	public void TogglePause() {
		if (NetworkTools.IsNetworkGame) tc.Paused = false; // network clients can not pause!
		else tc.Paused = !tc.Paused;
	}
	
	private void ChangeSpeed() {
		Speed++;
	}
	
	/// <summary>
	/// slow and fast index normalSpeeds and fastSpeeds, e.g. 2 and 1 give 7200 and 43200.
	/// </summary>
	public void ApplySpeedSettings(int slow, int fast) {
		if (NetworkTools.IsNetworkGame) {
			Debug.LogWarning("Trying to apply speeds in networked game, ignoring");
			return;
		}
		allSpeeds[1] = normalSpeeds[slow];
		allSpeeds[2] = fastSpeeds[fast];
		Debug.Log("Applying speeds "+allSpeeds[1]+"/"+allSpeeds[2]);
		// Speed 0 keeps the old factor, as in SetSpeed.
		if (tc != null && allSpeeds[cspeed] != 0)
			tc.Factor = allSpeeds[cspeed];
	}
	
	public void ApplyNetworkSpeed( float factor) {
		// Both running slots get the same factor, so speeds 1 and 2 run alike.
		allSpeeds[1] = factor;
		allSpeeds[2] = factor;
		Debug.Log("Applying network speed "+factor);
		if (tc != null)
			tc.Factor = factor;
	}
	
	/// <summary>
	/// Out-of-range values wrap, so Speed++ cycles 0, 1, 2, 0 and -1 selects 2. tc has to be set
	/// first. A zero factor pauses and leaves the last factor in place.
	/// </summary>
	public void SetSpeed (int newval) {
		if (newval>=allSpeeds.Length) newval = 0;
		if (newval<0) newval = allSpeeds.Length-1;
		cspeed = newval;
		if (allSpeeds[cspeed]==0) {
			tc.Paused = true;
		} else {
			tc.Paused = false;
			tc.Factor = allSpeeds[cspeed];
		}
	}

	internal void SyncServerTime(DateTime servertime) {
		TimeSpan diff = servertime - tc.CurrentTime;
		// Game seconds of difference divided by the factor give real seconds. At factor 7200, a
		// server two game hours ahead gives 7200 / 7200 = 1 s, above the 0.5 s tolerance, so the
		// clock advances 1 s.
		double ddiff = diff.TotalDays * 86400 / tc.Factor;
		if (Math.Abs(ddiff)< netSyncTolerance) // network has given us a sync breath
			return;
		if (ddiff>0) { // person runs behind, advance
			Debug.Log("SyncServerTime: Received Network Ping stating we are behind ("+ddiff+"), advancing time");
			tc.AdvanceTime( (float)ddiff );
		} else { // runs too fast, slow down
			Debug.Log("SyncServerTime: Received Network Ping stating we are ahead ("+ddiff+"), stopping time advancement");
			syncdelay = -ddiff; // delay time advancement
			}
		
	}
}
