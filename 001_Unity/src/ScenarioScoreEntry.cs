/*
 * Shows one scenario score row. SetScore stores the score and company, tints the background by row
 * parity, sets the caption and calls UpdateScore, which recalculates the value for the given time
 * and shows it formatted. OnLocalize reads the stored score, so it needs SetScore to have run
 * first.
 */
using System;

using UnityEngine;
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Scenario;

public class ScenarioScoreEntry : MonoBehaviour
{
    public UISprite bg;
    public UILabel caption;
    public UILabel score;
    public Color oddColor;
    public Color evenColor;
    Score sc;
    MainCompany mc;

    void OnLocalize()
    {
        caption.text = sc.Caption;
    }

    public void SetScore(Score newscore, MainCompany newcomp, DateTime ctime, bool odd)
    {
        sc = newscore;
        mc = newcomp;

        bg.color = odd ? oddColor : evenColor;
        caption.text = sc.Caption;
        UpdateScore(ctime);
    }

    public int UpdateScore(DateTime ct)
    {
        // Stays in-game unless a game-over controller exists and reports game over; its won flag
        // then selects the won or lost mode.
        ScoreCalcType sct = ScoreCalcType.ingame;

        if (GameOverControl.inst != null && GameOverControl.inst.gameover)
        {
            if (GameOverControl.inst.won)
            {
                sct = ScoreCalcType.gameoverwon;
            }
            else
            {
                sct = ScoreCalcType.gameoverlost;
            }
        }

        int val = sc.Calculate(mc, ct, sct);

        score.text = GlobalTools.nf((double)val);
        return val;
    }
}
