using UnityEngine;
using IndustryModel;
using IndustryModel.Data;

/// <summary>
/// The text message of a black-market buyer: when the field company gets an offer for part of its
/// storage, the message pops up and the game pauses until the offer is accepted or refused; the
/// buyer's answer is then shown until the message is closed.
/// </summary>
public class SMSWindow : MonoBehaviour {
	public GameObject window;
	public UILabel lblText;
	public UIButton btAccept;
	public UIButton btRefuse;
	public UIButton btClose;

	/// <summary>
	/// The company whose messages are watched.
	/// </summary>
	private Company cc;

	/// <summary>
	/// The company whose offer is shown and not answered yet.
	/// </summary>
	private Company offerFrom;

	private bool wasPaused;

	void Start() {
		EventDelegate.Add(btAccept.onClick, Accept);
		EventDelegate.Add(btRefuse.onClick, Refuse);
		EventDelegate.Add(btClose.onClick, Close);
		window.SetActive(false);
	}

	/// <summary>
	/// Watches the offers made to the given field company.
	/// </summary>
	public void Initialize(Company newcc) {
		if (cc != null) {
			cc.messages.OnMessageAdded -= HandleMessageAdded;
		}
		cc = newcc;
		cc.messages.OnMessageAdded += HandleMessageAdded;
	}

	/// <summary>
	/// The newest message is the one added; a black-market one is the company's offer.
	/// </summary>
	void HandleMessageAdded(MessageQueue q) {
		Message m = q.queue[0];
		if (m.area != Message.Area.blackmarket) {
			return;
		}
		offerFrom = cc;
		ShowText(m);
		btAccept.gameObject.SetActive(true);
		btRefuse.gameObject.SetActive(true);
		btClose.gameObject.SetActive(false);
		if (!window.activeSelf) {
			window.SetActive(true);
			if (TimeController.inst != null) {
				wasPaused = TimeController.inst.Paused;
				TimeController.inst.Paused = true;
			}
		}
	}

	void Accept() {
		Answer(true);
	}

	void Refuse() {
		Answer(false);
	}

	/// <summary>
	/// Gives the answer to the offering company and shows the buyer's reply.
	/// </summary>
	void Answer(bool accept) {
		Message reply = offerFrom.GiveBlackMarketResponse(accept);
		offerFrom = null;
		ShowText(reply);
		btAccept.gameObject.SetActive(false);
		btRefuse.gameObject.SetActive(false);
		btClose.gameObject.SetActive(true);
	}

	void ShowText(Message m) {
		lblText.text = Loca.Get(m.langkey, m.stringdata);
	}

	void Close() {
		window.SetActive(false);
		if (TimeController.inst != null) {
			TimeController.inst.Paused = wasPaused;
		}
	}
}
