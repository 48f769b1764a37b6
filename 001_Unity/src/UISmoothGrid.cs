using System;
using UnityEngine;

/// <summary>
/// A grid that tells about its repositioning: OnRepositionList gives the children in their new
/// order before they are placed, OnRepositionDone once they stand there.
/// </summary>
public class UISmoothGrid : UIGrid
{
	public event Action<Transform[]> OnRepositionList;
	public event Action<Transform[]> OnRepositionDone;

	public override void Reposition()
	{
		Transform[] list = GetChildList().ToArray();
		if(OnRepositionList != null)
			OnRepositionList(list);
		base.Reposition();
		if(OnRepositionDone != null)
			OnRepositionDone(list);
	}
}
