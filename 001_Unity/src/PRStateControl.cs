using UnityEngine;
using IndustryModel.Data;
using IndustryModel.Tool;

/// <summary>
/// Shows a signed state and a tendency as bars that grow to the right for positive values and to
/// the left for negative ones.
/// </summary>
public class PRStateControl : MonoBehaviour
{
	[System.Serializable]
	public struct StateSet
	{
		public UISprite spPos, spNeg;
		public float width;

		/// <summary>
		/// Only the sprite matching the sign is visible, with its width scaled by GlobalTools.Lerp
		/// between 0 and width; the struct copy still changes the same sprites.
		/// </summary>
		public void SetState(float value)
		{
			spPos.alpha = value > 0 ? 1 : 0;
			spNeg.alpha = value < 0 ? 1 : 0;

			if (value > 0)
			{
				spPos.width = Mathf.RoundToInt(GlobalTools.Lerp(value, 0, width));
			}
			else
			{
				spNeg.width = Mathf.RoundToInt(GlobalTools.Lerp(-value, 0, width));
			}
		}
	}

	public StateSet setState, setTendency;

	private void UpdateStateSet(StateSet ss, float val)
	{
		ss.SetState(val);
	}

	public void UpdateState(float val)
	{
		// The state is divided by ten, so 5 gives 0.5.
		UpdateStateSet(setState, val / 10f);
	}

	public void UpdateTendency(float val)
	{
		// Tendency is clamped to 0 to 2 and shifted by one, so 1.5 gives 0.5 and 0 gives -1.
		UpdateStateSet(setTendency, Mathf.Clamp(val, 0, 2) - 1);
	}
}
