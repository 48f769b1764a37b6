/*
 * Shows one contract's details in eight labels, with previous and next buttons that step through
 * list and skip contracts whose opthres is above the company's market opinion. The main button and
 * the cancel button both report to the OnAction subscriber, with Do or Close. Hide clears that
 * subscriber, so each showing needs a new one. ShowActiveContract and ShowOpenContract set the
 * contract and the button caption, fill the labels and find the contract's place in list.
 */
using IndustryModel.Data;
using IndustryModel.Tool;
using System.Collections.Generic;
using UnityEngine;
using IndustryModel;

public class ContractView : CompanyWindow
{
    public enum ActionType
    {
        Do,
        Close
    }

    public delegate void ContractAction(ContractView sender, ActionType tp);

    public UILabel[] values;

    public Translate[] unitparam;

    public UIButton btMainAction;

    public Translate lblBtMain;

    public UIButton btPrevious;

    public UIButton btNext;

    public UIButton btCancel;

    public Translate lblHeadline;

    public List<Contract> list;

    private Contract data;

    private int ccontract;

    public event ContractAction OnAction;

    public Contract Data => data;

    protected override void Start()
    {
        base.Start();
        EventDelegate.Add(btMainAction.onClick, ActionClick);
        EventDelegate.Add(btNext.onClick, SwitchClick);
        EventDelegate.Add(btPrevious.onClick, SwitchClick);
        EventDelegate.Add(btCancel.onClick, OnBtClose);
    }

    /// <summary>
    /// Steps by delta and wraps at both ends; for example, count 3, index 2 and delta 1 give 0. It
    /// stops at the first contract whose opthres is at most OpinionMarket, or on getting back to
    /// the start. After 100 steps it restores the starting index.
    /// </summary>
    private void FindNextContract(int delta)
    {
        int num = ccontract;
        int num2 = 100;
        do
        {
            ccontract += delta;
            if (ccontract >= list.Count)
            {
                ccontract = 0;
            }
            if (ccontract < 0)
            {
                ccontract = list.Count - 1;
            }
            num2--;
        }
        while (num2 > 0 && ccontract != num && cc.OpinionMarket < (float)list[ccontract].opthres);
        if (num2 <= 0)
        {
            ccontract = num;
        }
    }

    private void SwitchClick()
    {
        // UIButton.current tells the buttons apart: next moves forward and any other source moves
        // back. The contract at the new index is then loaded and shown.
        if (UIButton.current == btNext)
        {
            FindNextContract(1);
        }
        else
        {
            FindNextContract(-1);
        }
        data = list[ccontract];
        UpdateBaseData();
    }

    private void ActionClick()
    {
        // Raises Do; the Hide that follows also drops the subscriber, so one window use fires at
        // most one action.
        if (this.OnAction != null)
        {
            this.OnAction(this, ActionType.Do);
        }
        else
        {
            Debug.LogWarning("No Action defined");
        }
        Hide();
    }

    public override void Hide()
    {
        base.Hide();
        // Dropping all handlers here keeps a handler from an earlier showing from firing on a
        // later one.
        this.OnAction = null;
    }

    public override void OnBtClose()
    {
        if (this.OnAction != null)
        {
            this.OnAction(this, ActionType.Close);
        }
        else
        {
            Debug.LogWarning("No Action defined");
        }
        base.OnBtClose();
    }

    private void UpdateBaseData()
    {
        // The labels are filled in a fixed order: partner, start, duration with end date, daily
        // amount, price, revenue, penalty and total. Fewer than eight labels throws.
        if (values.Length < 8)
        {
            throw new UnityException("Not enough labels defined to display all Data");
        }
        string format = Loca.Get("contractview_datetimeformat");
        Translate[] array = unitparam;
        foreach (Translate translate in array)
        {
            translate.UpdateSingleParam(0, data.Comm.Unit);
        }
        int num = 0;
        values[num++].text = data.PartnerName;
        values[num++].text = GlobalTools.dtf(data.Start, format);
        values[num++].text = Loca.Get("contractview_durationdata", Loca.GetTimespan(data.DurationDays, false, true), GlobalTools.dtf(data.End, Loca.Get("dateformat")));
        values[num++].text = Loca.Get("contractview_amountdata", GlobalTools.nf(data.DailyAmount, "N0"), data.Comm.UnitShort);
        values[num++].text = GlobalTools.nf(data.PricePerUnit, "Nadapt");
        values[num++].text = GlobalTools.nf(data.Revenue, "N0");
        values[num++].text = GlobalTools.nf(data.Penalty, "N0");
        values[num++].text = GlobalTools.nf(data.TotalRevenue, "N0");
    }

    /// <summary>
    /// Finds the shown contract by UniqueID and leaves -1 when it is missing. On a null or empty
    /// list it returns before touching the buttons, so they keep their earlier enabled state.
    /// </summary>
    private void FindContractPos()
    {
        ccontract = -1;
        if (list == null || list.Count == 0)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].UniqueID == data.UniqueID)
            {
                ccontract = i;
                break;
            }
        }
        // Browsing needs the contract to be in list and at least one other entry.
        if (ccontract != -1 && list.Count > 1)
        {
            btNext.isEnabled = true;
            btPrevious.isEnabled = true;
        }
        else
        {
            btNext.isEnabled = false;
            btPrevious.isEnabled = false;
        }
    }

    public void ShowActiveContract(Contract su)
    {
        data = su;
        lblBtMain.LangKey = "caption_cancelcontract";
        UpdateBaseData();
        FindContractPos();
        // Only the navigation index moves on to an eligible contract; data and the labels still
        // show su.
        if ((float)data.opthres > cc.OpinionMarket)
        {
            FindNextContract(1);
        }
        Show();
    }

    /// <summary>
    /// Unlike an active contract, an open one is shown with no opinion-threshold check.
    /// </summary>
    public void ShowOpenContract(Contract su)
    {
        data = su;
        lblBtMain.LangKey = "caption_sign";
        UpdateBaseData();
        FindContractPos();
        Show();
    }
}
