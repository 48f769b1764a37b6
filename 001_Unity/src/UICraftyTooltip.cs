using UnityEngine;

/// <summary>
/// The game's one tooltip box: ShowSimpleText shows it with a text at the mouse pointer, and
/// HideTooltip hides it. It follows the pointer while shown.
/// </summary>
public class UICraftyTooltip : MonoBehaviour
{
	public UILabel text;

	private static UICraftyTooltip inst;
	private Camera uiCam;

	void Awake()
	{
		inst = this;
		uiCam = NGUITools.FindCameraForLayer(gameObject.layer);
	}

	void Start()
	{
		gameObject.SetActive(false);
	}

	void Update()
	{
		if(uiCam != null)
		{
			Vector3 p = uiCam.ScreenToWorldPoint(Input.mousePosition);
			p.z = transform.position.z;
			transform.position = p;
		}
	}

	public static void ShowSimpleText(string s)
	{
		if(inst == null)
			return;
		inst.text.text = s;
		inst.gameObject.SetActive(true);
	}

	public static void HideTooltip()
	{
		if(inst != null)
			inst.gameObject.SetActive(false);
	}
}
