using UnityEngine;

/// <summary>
/// Sits on a scroll view and scrolls it vertically so that a given entry comes to the middle of
/// the panel (used while a controller moves through a list).
/// </summary>
public class UICenterOn : MonoBehaviour
{
	public void CenterOnAdv(Transform target)
	{
		UIPanel panel = GetComponent<UIPanel>();
		float targetY = transform.InverseTransformPoint(target.position).y;
		float dy = targetY - (panel.baseClipRegion.y + panel.clipOffset.y);
		// The content moves one way and the clip region the other, as NGUI scrolls.
		transform.localPosition -= new Vector3(0f, dy, 0f);
		panel.clipOffset += new Vector2(0f, dy);
		GetComponent<UIScrollView>().UpdateScrollbars(false);
	}
}
