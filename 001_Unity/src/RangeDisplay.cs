/*
 * Shows its object scaled uniformly by a distance, or hides it.
 */
using UnityEngine;

public class RangeDisplay : MonoBehaviour {
	float lastdist;
	
	public RangeDisplay()
	{
		lastdist = -1;
	}
	
	public void Show(float dist = 0)
	{
		// Rescales only when hidden or when the distance changed.
		if (!gameObject.activeSelf || dist != lastdist)
		{
			gameObject.SetActive(true);
			transform.localScale = Vector3.one * dist;
		}
		lastdist = dist;
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
