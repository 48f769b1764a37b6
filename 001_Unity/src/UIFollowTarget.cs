using System;
using UnityEngine;

/// <summary>
/// Keeps a UI element over a 3D object: over its position, or over the top of boundsColl when
/// that is set.
/// </summary>
public class UIFollowTarget : MonoBehaviour
{
	[NonSerialized]
	public Collider boundsColl;

	private Transform target;
	private Camera gameCam;
	private Camera uiCam;

	public void SetTarget(Transform t)
	{
		target = t;
		gameCam = NGUITools.FindCameraForLayer(t.gameObject.layer);
		uiCam = NGUITools.FindCameraForLayer(gameObject.layer);
	}

	void LateUpdate()
	{
		if(target == null || gameCam == null || uiCam == null)
			return;
		Vector3 pos = target.position;
		if(boundsColl != null)
		{
			Bounds b = boundsColl.bounds;
			pos = new Vector3(b.center.x, b.max.y, b.center.z);
		}
		Vector3 p = uiCam.ScreenToWorldPoint(gameCam.WorldToScreenPoint(pos));
		p.z = transform.position.z;
		transform.position = p;
	}
}
