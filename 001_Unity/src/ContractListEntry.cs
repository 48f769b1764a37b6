/*
 * Renders one contract row in a list and forwards its input. SetContract caches the contract,
 * fills the labels, star rating and region or min-market text, and sets up the collider and
 * details button; UpdateProgress later drives the progress bar and remaining-time label from a
 * given date. Clicks on the row or on btDetails raise OnContractClicked with the cached contract,
 * while hover and scroll on the row or any fwdEvents object go out through OnContractHover and
 * OnScrollForward. The minma flag from SetContract and the hovering flag from OnHover pick the
 * tints in UpdateBG, so SetContract must run before UpdateBG, UpdateProgress or a click rely on
 * the cached contract and label array.
 */
using UnityEngine;

public class ContractListEntry : MonoBehaviour
{

	//The method type for the main event
	public delegate void ContractClickEvent(IndustryModel.Data.Contract c);
	//the actual event
	public event ContractClickEvent OnContractClicked;
	/// <summary>
	/// Unlike OnContractClicked, the hover and scroll callbacks below are plain delegate fields, so
	/// any holder may replace or invoke them directly.
	/// </summary>
	public delegate void ContractHoverEvent(ContractListEntry c, bool hoverin);
	public delegate void OnScrollEvent(float amount);

	public UILabel lblDailyAmount;
	public UILabel lblStart;
	public UILabel lblDuration;
	public UILabel lblPayment;
	public UIButton btDetails;
	public UILabel lblMinMarket;
	public UILabel lblContractSum;
	public UILabel lblDurationTooltip;
	public ShowCustomTooltip ttMinmarket;
	public Translate ttMinmarketCheck;
	public GameObject[] fwdEvents;
	public GameObject[] posStar;
	public GameObject[] negStar;
	public UISprite[] bg;
	public UIProgressBar progActive;

	/// <summary>
	/// Built once in SetContract; UpdateBG tints these labels and relies on SetContract having
	/// filled the array.
	/// </summary>
	UILabel[] lbls;

	/// <summary>
	/// Picks the tint from each colour array modulo its length, e.g. altpos 3 with two-entry arrays
	/// uses index 1.
	/// </summary>
	public int altpos;

	public Color[] normalFgTint = new Color[] { Color.black, Color.black };
	public Color[] inopFgTint = new Color[] { Color.grey, Color.grey };
	public Color[] normalBgTint = new Color[] { Color.white, Color.white };
	public Color[] hoverBgTint = new Color[] { Color.white, Color.white };
	public Color[] inopBgTint = new Color[] { Color.red, Color.red };
	protected bool minma;

	public IndustryModel.Data.Contract data
	{
		get { return ccontract; }
	}

	public ContractHoverEvent OnContractHover;
	public OnScrollEvent OnScrollForward;

	protected IndustryModel.Data.Contract ccontract;
	protected IndustryModel.Data.Company origincomp;

	void Start()
	{
		EventDelegate.Add(btDetails.onClick, OnDetailsClick);
		if (fwdEvents != null)
		{
			foreach (var item in fwdEvents)
			{
				// Each forwarded object gets a listener, so hovering or scrolling over it acts as
				// if done on this row.
				var lis = UIEventListener.Get(item.gameObject);
				lis.onHover += OnGameobjectHover;
				lis.onScroll += OnGameobjectScroll;
			}
		}
	}

	public void OnClick()
	{
		OnDetailsClick();
	}

	    void OnGameobjectHover(GameObject go, bool state)
    {
		this.OnHover (state);
    }	
    
	void OnGameobjectScroll (GameObject go, float delta)
	{
		this.OnScroll (delta);
	}

    
	void OnDetailsClick()
	{
		if (OnContractClicked != null) OnContractClicked(ccontract);
	}

	private bool hovering = false;

	public void HideProgress()
	{
		progActive.alpha = 0;
	}

	public void OnScroll(float amount)
	{
		if (OnScrollForward != null)
			OnScrollForward(amount);
	}

	public bool UpdateProgress(System.DateTime ctime)
	{
		// Before the contract start the bar is hidden and the contract is reported as not
		// finished.
		if (ctime < ccontract.Start)
		{
			progActive.alpha = 0;
			return false;
		}

		progActive.alpha = 1;

		// Elapsed days are rounded, e.g. start 10 days ago and 40 days duration gives ccdur 10,
		// bar value 1 - 10/40 = 0.75 and 30 days remaining; the result turns true once ccdur
		// reaches 40.
		float ccdur = Mathf.Round((float)(ctime - ccontract.Start).TotalDays);

		progActive.value = 1f - ((float)ccdur / (float)ccontract.DurationDays);

		if (lblDurationTooltip != null) lblDurationTooltip.text = IndustryModel.Loca.Get("targetstate_endson", new string[] { ccontract.End.ToString(IndustryModel.Loca.Get("dateformat")) });
		lblDuration.text = IndustryModel.Loca.Get("targetstate_timeelapsed_detail", new string[] { IndustryModel.Loca.GetTimespan(ccontract.DurationDays - ccdur) });
		return (ccdur >= ccontract.DurationDays);
	}

	public virtual void UpdateBG()
	{
		if (bg != null && bg.Length > 0)
		{
			foreach (var item in bg)
			{
				// Priority is inoperable tint first, then hover, then normal; labels only
				// distinguish inoperable from normal.
				item.color = ((minma) ? inopBgTint[altpos % inopBgTint.Length] : (hovering) ? hoverBgTint[altpos % hoverBgTint.Length] : normalBgTint[altpos % normalBgTint.Length]);
			}
			foreach (var item in lbls)
			{
				item.color = ((minma) ? inopFgTint[altpos % inopFgTint.Length] : normalFgTint[altpos % normalFgTint.Length]);
			}
		}
	}

	public virtual void SetContract(IndustryModel.Data.Contract which, bool showminmarket = false)
	{
		if (lbls == null) lbls = new UILabel[] { lblDailyAmount, lblStart, lblDuration, lblPayment, lblMinMarket, lblContractSum };
		ccontract = which;
		minma = showminmarket;

		Collider c = GetComponent<Collider>();
		if (c != null)
		{
			// A min-market row has its collider switched off, so it cannot be clicked through the
			// collider.
			c.enabled = !minma;
		}

		if (showminmarket)
		{
			btDetails.gameObject.SetActive(false);
			var range = 10f; //KEEP IN SYNC WITH CreateContractForMarket
			// The shown minimum is (threshold + 10) * 5, e.g. threshold 20 gives 150.
			var minmaprice = which.OpinionThreshold + range;
			var minam = IndustryModel.Tool.GlobalTools.nf(minmaprice * 5);
			lblMinMarket.text = IndustryModel.Loca.Get("contract_minmarketop", new string[] { minam });
			if (ttMinmarket && ttMinmarketCheck)
			{
				ttMinmarketCheck.UpdateSingleParam(0, minam);
				// The tooltip is enabled only when its translation key exists.
				ttMinmarket.enabled = ttMinmarketCheck.KeyExists;
			}
		}
		else
		{
			btDetails.gameObject.SetActive(true);
			if (which.owner != null)
			{
				// With an owner, the label shows the owner's site region name instead of the
				// market note.
				lblMinMarket.text = IndustryModel.Loca.Get("region_" + ((IndustryModel.Data.Site)(which.owner.site)).Region);
			}
			else
			{
				lblMinMarket.text = IndustryModel.Loca.Get("contract_minmarketmet");
			}
		}

		for (int i = 0; i < 5; i++)
		{
			// Stars 0 to Level are lit and the rest shown empty, e.g. Level 2 lights 0, 1 and 2
			// and leaves 3 and 4 empty; Level 0 still lights one star.
			posStar[i].SetActive(ccontract.Level >= i);
			negStar[i].SetActive(ccontract.Level < i);
		}

		lblDailyAmount.text = IndustryModel.Loca.Get("contractview_amountdata", new string[] {
			IndustryModel.Tool.GlobalTools.nf(which.DailyAmount),
			which.Comm.UnitShort
		});

		lblStart.text = IndustryModel.Tool.GlobalTools.dtf(which.Start, IndustryModel.Loca.Get("shortdateformat"));
		lblDuration.text = IndustryModel.Loca.GetTimespan(new System.TimeSpan(
			Mathf.RoundToInt(which.DurationDays), 0, 0, 0
			), false);
		lblPayment.text = IndustryModel.Tool.GlobalTools.nf(which.PricePerUnit, "Nadapt");
		lblContractSum.text = IndustryModel.Tool.GlobalTools.nf(which.TotalRevenue, "Nadapt");

	}

	public virtual void OnHover(bool onHoverIn)
	{
		if (OnContractHover != null) OnContractHover(this, onHoverIn);
		// Listeners hear every hover, but min-market rows never take the hover tint.
		hovering = onHoverIn && minma == false;
		UpdateBG();
	}

}
