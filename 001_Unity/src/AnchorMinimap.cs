/*
 * Fits the minimap's size and margins to a UI widget's on-screen rectangle and redoes it after
 * screen resizes. Only one resize coroutine runs at a time, guarded by resactive. It waits two
 * frames, applies the layout, then applies it twice more 0.3 seconds apart. The static inst lets
 * UpdateMinimap point the latest enabled instance at a new map and lay it out again.
 */
using UnityEngine;
using System.Collections;

public class AnchorMinimap : MonoBehaviour {
	public KGFMapSystem minimap;
	public UIWidget widget;
	public Camera cam;
	public Transform markerTL, markerBR;
	public static AnchorMinimap inst;
	/// <summary>
	/// True while a DoResize coroutine is pending; further requests are dropped until it finishes.
	/// </summary>
	bool resactive;
	void OnEnable()
	{
		UICamera.onScreenResize = HandleResizeDelayed; 
		if (cam == null)
			cam = UICamera.FindCameraForLayer(gameObject.layer).GetComponent<Camera>();
		if (widget == null)
			widget = GetComponent<UIWidget>();
		inst = this;
		// A resize that the disabling stopped runs again.
		if (resactive)
		{
			resactive = false;
			HandleResizeDelayed();
		}
	}
	void OnDisable()
	{
		UICamera.onScreenResize -= HandleResizeDelayed;
	}
	void HandleResizeDelayed()
	{
		if (resactive)
			return;
		resactive = true;
		StartCoroutine (DoResize());

	}
	IEnumerator DoResize()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		HandleScreenResize();
		for (int i = 0; i < 2 ; ++i)
		{
			yield return new WaitForSeconds(0.3f);
			HandleScreenResize();
		}
		resactive = false;
	}
  [ContextMenu("Reposition Minimap")]
	void HandleScreenResize()
	{
		if (widget != null && minimap != null && cam != null)
		{
			// worldCorners run bottom-left, top-left, top-right, bottom-right, so c[1] and c[3]
			// are opposite corners, here turned into viewport units from 0 to 1.
			Vector3[] c = widget.worldCorners;
      Vector3 vtl = cam.WorldToViewportPoint(c[1]);
      Vector3 vbr = cam.WorldToViewportPoint(c[3]);

      float hsize = vtl.y - vbr.y;
      minimap.itsDataModuleMinimap.itsAppearanceMiniMap.itsSize = hsize;
			minimap.itsDataModuleMinimap.itsAppearanceMiniMap.itsMarginHorizontal = vtl.x / (1 - hsize * 2f);
			minimap.itsDataModuleMinimap.itsAppearanceMiniMap.itsMarginVertical = vbr.y / (1 - hsize);
      minimap.RenderGUI();

		}
	}

  public static void UpdateMinimap(KGFMapSystem mm)
  {
    if (inst != null)
    {
      inst.minimap = mm;
      inst.HandleResizeDelayed();
    }
  }

}
