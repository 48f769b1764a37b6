using UnityEngine;

/// <summary>
/// A progress bar whose foreground also changes colour with the value, from colorEmpty at 0 to
/// colorFull at 1.
/// </summary>
public class UIColorProgressBar : UIProgressBar
{
	public Color colorEmpty = Color.red;
	public Color colorFull = Color.green;

	public float Value
	{
		get { return base.value; }
		set
		{
			base.value = value;
			if(foregroundWidget != null)
				foregroundWidget.color = Color32.Lerp(colorEmpty, colorFull, base.value);
		}
	}
}
