using UnityEngine;
using IndustryModel.Data;

/// <summary>
/// The player's fields in one region of the world map, shown as their count; hidden while there are
/// none.
/// </summary>
public class RegionOwnedFields : MonoBehaviour
{
	public UILabel lblCount;

	private string region;

	/// <summary>
	/// True until SetRegion has told which region to count.
	/// </summary>
	public bool NeedRegion
	{
		get
		{
			return string.IsNullOrEmpty(region);
		}
	}

	public void SetRegion(string r)
	{
		region = r;
	}

	public void UpdateInfo(Game g)
	{
		int count = g.HQ.regionCompanyCount(region);
		lblCount.text = count.ToString();
		gameObject.SetActive(count > 0);
	}
}
