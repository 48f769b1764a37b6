/*
 * Splits a signed value in the range -1 to 1 across two progress bars: positive values fill posBar
 * and negative values fill negBar by their size, e.g. -0.3 gives negBar 0.3. It runs in edit mode,
 * so inspector changes show at once.
 */
using UnityEngine;
using IndustryModel.Tool;

[ExecuteInEditMode]
public class PosNegBar : MonoBehaviour
{
	public UIColorProgressBar posBar, negBar;
	public Translate effect;

	[Range(-1, 1)]
	public float val;

	#region API

	public float Value
	{
		get { return val; }
		set { SetValue(value); }
	}

	#endregion

	#region internal

	private void SetValue(float v)
	{
		val = v;
		if (posBar != null && negBar != null)
		{
			if (val > 0)
			{
				posBar.Value = val;
				negBar.Value = 0;
			}
			else
			{
				posBar.Value = 0;
				negBar.Value = -val;
			}
		}
	}

	void OnValidate()
	{
		SetValue(val);
	}
	#endregion
}
