/*
 * Declares a five-value head icon enum and an interface whose two methods each take a BaseWindow.
 */
using UnityEngine;

public enum HeadIcon
{
    hat = 0,
    cash = 1,
    person = 2,
    machine = 3,
    stats = 4,
}

public interface IWindowMCP
{
    void HidingWindow (BaseWindow w);

    void ShowingWindow (BaseWindow w);
}
