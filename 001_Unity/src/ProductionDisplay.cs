using UnityEngine;
using IndustryModel.Tool;
using IndustryModel;

/// <summary>
/// Shows a resource's capacity and load as numbers, two bars and a localized analysis hint. Each
/// property setter stores its value and redraws only when autoUpdate is on, so with it off the
/// caller must call UpdateDisplay. UpdateDisplay scales both bars against maxcap, colors them by
/// thresholds, then calls UpdateAnalysis, which picks a hint by resource kind. Setting Resource
/// also switches the icon and analysis label on or off.
/// </summary>
public class ProductionDisplay : MonoBehaviour
{
	public UILabel lblCapacity, lblLoad;
	public UISprite spCapacityBar, spLoadBar;

	public UILabel lblAnalysis;

	public UISprite spResIcon;

	protected Resource res;

	public bool autoUpdate = true;

	public bool activateColorLoad = true;
	public bool activateColorCap = true;

	public Color critical = Color.red;
	public Color warning = Color.blue;
	public Color okay = Color.green;
	public Color defaultCol = Color.gray;

	public Color criticalAnalysis = Color.red;
	public Color warningAnalysis = Color.blue;
	public Color okayAnalysis = Color.green;
	public Color defaultAnalysis = Color.gray;

	protected float cap = 50000;
	protected float maxcap = 100000;
	protected float load = 50000;

	// Called when the game is localized
	public void OnLocalize()
	{
		UpdateAnalysis();
	}

	#region API

	public float Capacity
	{
		set { SetCapacity(value); }
		get { return cap; }
	}

	public float MaxCapacity
	{
		set { SetMaxCapacity(value); }
		get { return maxcap; }
	}

	public float Load
	{
		get { return load; }
		set { SetLoad(value); }
	}

	public Resource Resource
	{
		get
		{
			return res;
		}
		set
		{
			SetResource(value);
		}
	}

	#region setters
	private void SetCapacity(float val)
	{
		cap = val;
		if (autoUpdate)
		{
			UpdateDisplay();
		}
	}

	private void SetResource(Resource r)
	{
		res = r;
		UpdateIcon();
		if (autoUpdate)
		{
			UpdateDisplay();
		}
	}

	private void SetMaxCapacity(float val)
	{
		maxcap = val;
		if (autoUpdate)
		{
			UpdateDisplay();
		}
	}

	private void SetLoad(float val)
	{
		load = val;
		if (autoUpdate)
		{
			UpdateDisplay();
		}
	}
	#endregion

	protected virtual void SetAnalysis(string text, Color col)
	{
		if (lblAnalysis == null)
			return;

		// An empty key clears the label and leaves its color unchanged.
		if (text == string.Empty)
		{
			lblAnalysis.text = string.Empty;
		}
		else
		{
			lblAnalysis.text = Loca.Get(text);
			lblAnalysis.color = col;
		}
	}

	protected virtual void UpdateAnalysis()
	{
		// With no resource the analysis is skipped and the label keeps its previous text.
		if (res == Resource.none)
			return;
		switch (res)
		{
			case Resource.storage:
				// Storage warns from 80 percent: with cap 1000, a load of 850 is a warning and
				// 1000 or more is full.
				if (load >= cap)
				{
					SetAnalysis("prodhint_storagefull", criticalAnalysis);
				}
				else if (load >= cap * 0.8f)
				{
					SetAnalysis("prodhint_storagewarning", warningAnalysis);
				}
				else
				{
					SetAnalysis(string.Empty, Color.black);
				}
				break;

			case Resource.logistics:
				// Logistics has only a warning, from 75 percent of capacity.
				if (load >= cap * 0.75f)
				{
					SetAnalysis("prodhint_logisticslow", warningAnalysis);
				}
				else
				{
					SetAnalysis(string.Empty, Color.black);
				}
				break;

			default:
				// Other resources: up to 60 percent is unused capacity, up to 99 percent is in
				// order, above that is a bottleneck, e.g. cap 1000 and load 995 gives bottleneck.
				if (load <= cap * 0.6f)
				{
					SetAnalysis("prodhint_unusedcapacity", warningAnalysis);
				}
				else if (load <= cap * 0.99f)
				{
					SetAnalysis("prodhint_allinorder", okayAnalysis);
				}
				else
				{
					SetAnalysis("prodhint_bottleneck", criticalAnalysis);
				}
				break;
		}
	}

	/// <summary>
	/// Updates the display.
	/// </summary>
	public virtual void UpdateDisplay()
	{
		lblCapacity.text = GlobalTools.nf(cap);
		lblLoad.text = GlobalTools.nf(load);
		// Effect the bars
		float per = Mathf.Clamp01(cap / maxcap);
		// With the defaults, 50000 of 100000 fills half the bar and colors it with warning.
		spCapacityBar.fillAmount = per;
		spLoadBar.fillAmount = Mathf.Clamp01(load / maxcap);
		if (activateColorCap)
		{
			// For capacity a fuller bar is better, so 90 percent or more uses okay and under 50
			// percent uses critical.
			if (per >= 0.9f)
			{
				spCapacityBar.color = okay;
			}
			else if (per >= 0.5f)
			{
				spCapacityBar.color = warning;
			}
			else
			{
				spCapacityBar.color = critical;
			}
		}
		else
		{
			spCapacityBar.color = defaultCol;
		}

		if (activateColorLoad)
		{
			// Load is judged against capacity, not maxcap, and here high is bad: 45000 of 50000 is
			// 0.9 and turns critical.
			per = load / cap;
			if (per >= 0.9f)
			{
				spLoadBar.color = critical;
			}
			else if (per >= 0.5f)
			{
				spLoadBar.color = warning;
			}
			else
			{
				spLoadBar.color = okay;
			}
		}
		else
		{
			spLoadBar.color = defaultCol;
		}

		// Update the analysis
		UpdateAnalysis();
	}

	protected virtual void UpdateIcon()
	{
		if (res == Resource.none)
		{
			if (spResIcon != null)
				spResIcon.gameObject.SetActive(false);
			if (lblAnalysis != null)
				lblAnalysis.gameObject.SetActive(false);
		}
		else
		{
			if (spResIcon != null)
			{
				// Set the icon
				spResIcon.gameObject.SetActive(true);
				// The sprite name comes from the enum name, e.g. "res_storage".
				spResIcon.spriteName = "res_" + res;
			}
			if (lblAnalysis != null)
				lblAnalysis.gameObject.SetActive(true);
		}
	}
	#endregion
}
