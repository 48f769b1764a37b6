/*
 * Keeps one scoreboard row in step with a networked game player. Initialize fills the player name,
 * company name and logo from the player's headquarters company and subscribes to six player
 * events. Each handler refreshes one part of the row, and the removal handler unsubscribes all of
 * them and destroys the row. Value changes recompute the row's rank and ask the scoreboard window
 * to reorder only when the rank moved.
 */
using System;
using UnityEngine;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Tool;

public class ScoreboardLine : MonoBehaviour
{
    /// <summary>
    /// Last rank shown; it starts at the int default 0, so the first value update with any other
    /// rank triggers a reorder.
    /// </summary>
    public int Position { get; private set; }
    public UILabel lblPosition;
    public UILabel playername;
    public UILabel lblTargets;
    public Color lostColor = Color.grey;
    public UILabel companyname;
    public UILabel companyvalue;
    public CompanyLogo logo;

    public GamePlayer myplayer;
    [NonSerialized]
    MainCompany mc;

    public void Initialize(GamePlayer which)
    {
        myplayer = which;
        playername.text = myplayer.PlayerName;

        mc = GameControl.inst.game.GetHQ(myplayer.PlayerName);

        companyname.text = mc.name;
        logo.SetLogo(mc.logo);

        myplayer.CompanyValueChanged += which_CompanyValueChanged;
        myplayer.CompanyNameChanged += myplayer_CompanyNameChanged;
        myplayer.CompanyLogoChanged += myplayer_CompanyLogoChanged;
        myplayer.CompanyTargetstateChanged += myplayer_CompanyTargetstateChanged;
        myplayer.GamestateChanged += myplayer_GamestateChanged;
        myplayer.RemoveGameplayer += myplayer_RemoveGameplayer;

        // Only a player with authority writes its freshly computed company value back into the
        // player.
        if (myplayer.hasAuthority)
        {
            myplayer.SetCompanyValue(mc.UpdateCompanyValue(false));
        }
    }

    void myplayer_RemoveGameplayer()
    {
        // The null check lets removal run even after myplayer was cleared; the row is destroyed
        // either way.
        if (myplayer != null)
        {
            myplayer.CompanyValueChanged -= which_CompanyValueChanged;
            myplayer.CompanyNameChanged -= myplayer_CompanyNameChanged;
            myplayer.CompanyLogoChanged -= myplayer_CompanyLogoChanged;
            myplayer.CompanyTargetstateChanged -= myplayer_CompanyTargetstateChanged;
            myplayer.GamestateChanged -= myplayer_GamestateChanged;
            myplayer.RemoveGameplayer -= myplayer_RemoveGameplayer;
        }
        Destroy(gameObject);
    }

    void myplayer_GamestateChanged()
    {
        if (myplayer.state == GamePlayer.GameState.gameoverout)
        {
            companyname.color = lostColor;
            lblPosition.color = lostColor;
            playername.color = lostColor;
            companyvalue.color = lostColor;
        }
    }

    void myplayer_CompanyTargetstateChanged()
    {
        // With no targets the label is cleared; otherwise it shows the done count and the total,
        // e.g. 2 and 5.
        if (myplayer.targetState.Count == 0)
        {
            lblTargets.text = string.Empty;
            return;
        }
        int done = myplayer.TargetDoneCount;

        lblTargets.text = Loca.Get("network_targetsdone", done.ToString(), myplayer.targetState.Count.ToString());
    }

    void myplayer_CompanyLogoChanged()
    {
        logo.SetLogo(mc.logo);
    }

    void myplayer_CompanyNameChanged()
    {
        companyname.text = mc.name;
    }

    void which_CompanyValueChanged()
    {
        AfterUpdateCompanyValue();
    }

    public void AfterUpdateCompanyValue()
    {
        int np = DormeZaNetworkManager.inst.GetPlayerPosition(myplayer);
        // The comparison runs before Position is stored: rank 3 moving to 2 sets reorder, while an
        // unchanged rank only refreshes the labels.
        bool reorder = (np != Position);

        lblPosition.text = np.ToString();
        Position = np;
        companyvalue.text = GlobalTools.nf(myplayer.companyValue);
        if (reorder)
        {
            ScoreboardWindow.inst.UpdateOrder();
        }
    }
}
