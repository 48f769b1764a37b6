/*
 * Holds the player's rank and player count; each setter stores the number and pushes it as text,
 * the rank into the short label and parameter 0 of the translated label, the total into parameter
 * 1.
 */
using UnityEngine;

public class ScoreboardShortInfo : MonoBehaviour
{
    public Translate positionExt;
    public UILabel positionShort;

    int pos, tot;

    public int Position
    {
        get
        {
            return pos;
        }
        set
        {
            pos = value;
            positionShort.text = pos.ToString();
            positionExt.UpdateSingleParam(0, pos.ToString());
        }
    }

    public int TotalPlayers
    {
        get
        {
            return tot;
        }
        set
        {
            tot = value;
            positionExt.UpdateSingleParam(1, tot.ToString());
        }
    }
}
