/*
 * Makes the table reposition after localization, at once when active, and otherwise on the second
 * Update after it is enabled.
 */
using UnityEngine;

public class TableUpdateOnLoca : MonoBehaviour
{
    public UITable tbl;
    /// <summary>
    /// Countdown: -1 means idle; 1 skips one Update, then 0 repositions and returns to -1. OnEnable
    /// always arms it.
    /// </summary>
    int cnt=-1;

    void OnLocalize()
    {
        if (gameObject.activeInHierarchy)
        {
            tbl.repositionNow = true;
            Debug.Log("TUOL: Repositioning Table right now");
        }
        else
        {
            cnt = 1;
            Debug.Log("TUOL: Repositioning Table on update");
        }
    }

    void OnEnable()
    {
        cnt = 1;
    }

    void Update()
    {
        if (cnt > 0)
        {
            cnt--;
        }
        else if (cnt == 0)
        {
            Debug.Log("TUOL: Repositioning Table delayed update");
            tbl.repositionNow = true;
            cnt--;
        }
    }
}
