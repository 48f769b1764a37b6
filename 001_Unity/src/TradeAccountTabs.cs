/*
 * Wires every tab button's click to open the window named in its entry, and repositions the table
 * on localization.
 */
using UnityEngine;

public class TradeAccountTabs : MonoBehaviour
{
    [System.Serializable]
    public struct ButtonEntry
    {
        public string openwin;
        public UIButton bt;
    }

    public int currentTab;
    public ButtonEntry[] Tabs;
    UITable tbl;

    // Use this for initialization
    void Start()
    {
        foreach (ButtonEntry a in Tabs)
        {
            // All buttons share one handler, which finds the clicked entry by comparing against
            // UIButton.current.
            EventDelegate.Add(a.bt.onClick, HandleClick);
        }
        tbl = GetComponent<UITable>();
    }
    public void OnLocalize()
    {
        tbl.repositionNow = true;
    }

    void HandleClick()
    {
        foreach (ButtonEntry a in Tabs)
        {
            if (UIButton.current == a.bt)
            {
                WindowMCP.inst.ShowWindow(a.openwin);
            }
        }
    }

    public void OnValidate()
    {
        if (Tabs == null)
        {
            return;
        }

        for(int i=0; i<Tabs.Length; i++)
        {
            // Only the current tab's collider is disabled, e.g. currentTab 1 of 3 tabs disables
            // just the second button.
            Tabs[i].bt.GetComponent<BoxCollider>().enabled = (currentTab != i);
        }
    }
}
