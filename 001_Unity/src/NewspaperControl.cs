using DarkTonic.MasterAudio;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Tool;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Newspaper control, basically pop up news.
/// </summary>
public class NewspaperControl : MonoBehaviour {
	/// <summary>
	/// The window.
	/// </summary>
	public GameObject win;
	/// <summary>
	/// The close button.
	/// </summary>
	public UIButton btClose;
	
	/// <summary>
	/// Label for the announcement date.
	/// </summary>
	public UILabel lblDate;
	/// <summary>
	/// LAbel for the headline.
	/// </summary>
	public UILabel lblHeadline;
	
	/// <summary>
	/// Translate for a sentence in big font.
	/// </summary>
	public Translate lblFunBig;
	/// <summary>
	/// Translate for a sentence in medium font.
	/// </summary>
	public Translate lblFunMed;
	/// <summary>
	/// Translate for a sentence in small font.
	/// </summary>
	public Translate lblFunSmall;
	
	/// <summary>
	/// Sprite for an associated image.
	/// </summary>
	public UISprite spImage;
	/// <summary>
	/// Additional sound to be played when the window is shown.
	/// </summary>
	public string additionalSound;
	public string[] keysBig;
	public string[] keysMed;
	public string[] keysSmall;
	
	/// <summary>
	/// If the window is currently visible or not.
	/// </summary>
	bool visible;
	/// <summary>
	/// The tweens.
	/// </summary>
	UITweener[] tweens;
	
	/// <summary>
	/// The images, at the moment it doesn't seem to be a very good idea to leave the choice of the image up to the news event,
	/// for this reason the spriteName is randomly assigned.
	/// </summary>
	string[] ilist =  new string[] {"bagger-1", "bagger-2", "bagger-3", "bagger-4", "explosion-1", "explosion-2", "fun-1", "fun-2",
		"fun-3", "fun-4", "fun-5", "fun-6", "fun-7", "handshake", "manager-1", "manager-2", "mine", "skw-1", "skw-2",
		"skw-3", "skw-4", "team-1", "team-2", "waffe"};

	
	/// <summary>
	/// If the window is currently visible or not.
	/// </summary>
	public bool IsVisible {
		get {
			return visible;
		}
	}
	
	/// <summary>
	/// Set up the components.
	/// </summary>
	void Start () {
		EventDelegate.Add(btClose.onClick, CloseWindow);
		win.SetActive(false);
		
		// Includes inactive children because the window was just deactivated above.
		var t = win.GetComponentsInChildren<UITweener>(true);
		var lt = new List<UITweener>();
		foreach(var tumpa in t) {
			lt.Add(tumpa as UITweener);
		}
		
		tweens = lt.ToArray();
		// Only the first tweener signals the end of the animation; the close button becomes
		// clickable from that point, so it should be the newspaper movement.
		EventDelegate.Add(tweens[0].onFinished, NewspaperAnimationDone);
		visible = false;
	}

	/// <summary>
	/// React when the initial animation (movement of the physical newspaper) is over.
	/// </summary>
	void NewspaperAnimationDone() {
		// The close button is never enabled by ShowNews itself; closing is possible only after the
		// first tween finishes.
		btClose.GetComponent<Collider>().enabled = true; // Set the button to clickable.
		MasterAudio.StopAllOfSound("Newspaper_Swoosh");
	}
	
	/// <summary>
	/// Closes the window by resetting the positions of all tweener components 
	/// and disabling the main window object.
	/// </summary>
	void CloseWindow() {
		visible = false;
		
		MasterAudio.StopAllOfSound("Newspaper_Swoosh");
		win.SetActive(false);
		// Rewinding all tweens here lets the next ShowNews start the animation from its beginning.
		foreach(var t in tweens) {
			t.ResetToBeginning();
		}
	}
	
	/// <summary>
	/// Shows a news item by setting the respective fields 
	/// and starting the animation process via Tweeners.
	/// </summary>
	/// <param name="ctime">The game time for when the item was announced.</param>
	/// <param name="headline">The headline of the article, basically the description of the news.</param>
	/// <param name="image">Image name. </param>
	public void ShowNews(DateTime ctime, string headline, string image = "random") {
		lblHeadline.text = headline;
		lblDate.text = GlobalTools.dtf(ctime, Loca.Get("np_datetimeformat"));
		// The literal "random" picks one of the images in ilist; any other value is used as the
		// sprite name as given.
		if (image == "random") // A deceiving name, for now I will control the image assignment.
			image = ilist[GlobalTools.RandGen.Next(ilist.Length)];
		if (spImage != null)
			spImage.spriteName = image;
		// The three fun labels are assigned together, so when lblFunBig is set, lblFunMed,
		// lblFunSmall and all three key arrays must also be set and non-empty.
		if (lblFunBig != null) {
			lblFunBig.LangKey = keysBig[UnityEngine.Random.Range(0, keysBig.Length)];
			lblFunMed.LangKey = keysMed[UnityEngine.Random.Range(0, keysMed.Length)];
			lblFunSmall.LangKey = keysSmall[UnityEngine.Random.Range(0, keysSmall.Length)];
		}
		MasterAudio.PlaySound("Newspaper_Swoosh");
		if (!string.IsNullOrEmpty(additionalSound)) {
		    MasterAudio.PlaySound(additionalSound);
		}
		win.SetActive(true);
		foreach(var t in tweens) {
			// Resetting the factor to zero restarts the animation even if the window is shown
			// again while still visible.
			t.tweenFactor = 0.0f;
			t.PlayForward();
		}
		visible = true;
	}
	
	/// <summary>
	/// Hide the window.
	/// </summary>
	public void Hide() {
		CloseWindow();
	}
}
