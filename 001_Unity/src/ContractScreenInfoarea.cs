using UnityEngine;
using IndustryModel.Data;
using IndustryModel.Tool;

/// <summary>
/// Info area of the contract screens: what the company's region produces a day, how much of it the
/// contracts take and what is left, the logistics capacity and the storage. At the HQ the values
/// cover all fields.
/// </summary>
public class ContractScreenInfoarea : MonoBehaviour
{
	public UILabel lblProduction;
	public UILabel lblContracts;
	public UILabel lblFree;
	public UILabel lblLogistics;
	public UILabel lblStorage;

	/// <summary>
	/// Set by the contract screen before it updates.
	/// </summary>
	public Company cc { get; set; }

	public void UpdateData()
	{
		float production = cc.RegionProduction;
		float contracts = cc.RegionContractSum;
		lblProduction.text = GlobalTools.nf(production, "N0");
		lblContracts.text = GlobalTools.nf(contracts, "N0");
		lblFree.text = GlobalTools.nf(production - contracts, "N0");
		lblLogistics.text = GlobalTools.nf(cc.RegionLogCapacity, "N0");
		lblStorage.text = GlobalTools.nf(cc.CommodityStorage, "N0") + " / " + GlobalTools.nf(cc.CommodityStorageMax, "N0");
	}
}
