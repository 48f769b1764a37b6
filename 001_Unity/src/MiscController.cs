/*
 * Turns messages from the game's global message queue into newspaper pages. After SetGlobalQueue
 * subscribes to a Game's queue, each queue change takes the first queued message and gives it an
 * image key if it has none. It then passes the message to HandleGlobalMessage, which localizes the
 * text and shows it with the current game time.
 */
using UnityEngine;
using System.Collections.Generic;
using IndustryModel.Data;
using IndustryModel;

public class MiscController : MonoBehaviour {

	public NewspaperControl paperSerious;
	public NewspaperControl paperFun;
	public TimeController time;
	
	/// <summary>
	/// Image keys for messages whose detail is empty, looked up by language key. Several keys share
	/// one image, and keys missing here get "random".
	/// </summary>
	private Dictionary<string,string> message2image = new Dictionary<string, string>() {
		{"np_trend_45","bagger-4"},
		{"np_trend_89","bagger-2"},
		{"np_trend_67","bagger-3"},
		{"np_trend_32","bagger-1"},
		{"np_bankwarn_2","skw-2"},
		{"np_bankwarn_3","skw-4"},
		{"np_bankwarn_4","waffe"},
		{"np_market_1M","explosion-1"},
		{"np_contract_sign","handshake"},
		{"np_contract_success","handshake"},
		{"np_contract_bigsuccess","handshake"},
		{"np_contract_fail","handshake"},
		{"np_company_top","team-1"},
		{"np_company_success","team-2"},
	};
	
	public static MiscController mc;
	
	[System.NonSerialized]
	private MessageQueue globmq;

	public void HidePaper() {
		if (paperSerious.IsVisible) paperSerious.Hide();
		if (paperFun.IsVisible) paperFun.Hide();
	}
	
	public bool PaperVisible { get { return paperSerious.IsVisible || paperFun.IsVisible; } }

	void Start () {
		mc = this;
	}
	
	public void SetGlobalQueue( Game gamedata) {
		// Detaching from the previous queue first keeps that old queue from still raising updates
		// here.
		if (globmq!=null)
			globmq.OnQueueChange -= HandleGlobalQueueChange;
		globmq = gamedata.globalmsg;
		globmq.OnQueueChange += HandleGlobalQueueChange;
	}
	
	/// <summary>
	/// Only news messages are shown; every other area is dropped, so paperFun is never
	/// filled from here.
	/// </summary>
	public void HandleGlobalMessage( Message m ) {
		NewspaperControl paper;
		if (m.area==Message.Area.news) paper = paperSerious; else
			return;
		
		if (m.data!=null && m.data.Length>0) {
			string[] data = new string[m.data.Length];
			// Each argument becomes its string form, with null as an empty string, before being
			// filled into the localized text.
			for (int i=0;i<m.data.Length;i++)
				data[i] = m.data[i]!=null ? m.data[i].ToString() : string.Empty;
			paper.ShowNews(time.CurrentTime, Loca.Get(m.langkey, data), m.detail );
		} else {
			paper.ShowNews(time.CurrentTime, Loca.Get(m.langkey), m.detail );
		}
	}
	
	private void HandleGlobalQueueChange() {
		Message m = globmq.queue[0];
		// The chosen image is written into the message itself, so the message keeps it afterwards.
		if (string.IsNullOrEmpty(m.detail)) {
			if (message2image.ContainsKey(m.langkey))
				m.detail = message2image[m.langkey];
			else
				m.detail = "random";
		}
		HandleGlobalMessage(m);
	}
	
    void Update() {
	}
}
