using UnityEngine;

/// <summary>
/// The marker of the selected site on the region window's map: it moves to the site and takes on
/// the colour of its state.
/// </summary>
public class RegionPosAnim : MonoBehaviour
{
	public float duration = 0.3f;

	public void StartAnimation(Vector3 pos, Color c)
	{
		TweenPosition.Begin(gameObject, duration, pos);
		TweenColor.Begin(gameObject, duration, c);
	}
}
