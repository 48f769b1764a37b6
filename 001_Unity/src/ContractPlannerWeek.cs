/*
 * Places one weekly storage marker at 3 pixels per day from now and shows the storage fraction,
 * with full and empty icons at the bounds.
 */
using UnityEngine;
using System;

public class ContractPlannerWeek : MonoBehaviour {
  const int onedayWidth = -3;
	public UIColorProgressBar storage;
	public UISprite full,empty,line;
    DateTime day;
	public void SetWeekStatus(DateTime startday , float storageperc)
	{
        day = startday;
        UpdatePosition();
		storage.Value = storageperc;
		full.gameObject.SetActive(storageperc >= 1);
        empty.gameObject.SetActive(storageperc <= 0);
    }

    public void UpdatePosition()
    {
        DateTime time = TimeController.inst.CurrentTime;
        TimeSpan difference = time - day;
        // A start 14.2 days ahead gives floor(-14.2) = -15, so x is 45.
        int d = (int)(Math.Floor(difference.TotalDays));
        transform.localPosition = new Vector3(onedayWidth * d,0);
    }


}
