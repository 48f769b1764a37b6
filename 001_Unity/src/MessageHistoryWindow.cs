/*
 * Merges several message queues into one history list shown in a scroll view. InitSiteQueues
 * collects the main company's queue, each child company's queue and a global queue, and subscribes
 * to their change events. Any change rebuilds the list by repeatedly taking the latest-dated
 * unread message across the queues. Row objects are reused and surplus rows hidden. Start must run
 * before InitSiteQueues because it creates the queue list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IndustryModel.Data;
using UnityEngine;

public class MessageHistoryWindow : BaseWindow
{
	public MessageHistoryWindow()
	{
	}

	protected override void Start()
	{
		base.Start();
		allq = new List<MessageQueue>();
	}

	public void InitSiteQueues(MainCompany mc, MessageQueue globqueue)
	{
		// Unsubscribing first keeps repeated calls from attaching the handler twice.
		foreach (MessageQueue q in allq)
		{
			q.OnQueueChange -= new MessageQueue.QueueChangedEvent(HandleQueueChange);
		}
		allq.Clear();
		allq.Add(mc.messages);
		foreach (Company company in mc.children)
		{
			company.messages.company = company;
			allq.Add(company.messages);
		}
		allq.Add(globqueue);
		foreach (MessageQueue q2 in allq)
		{
			q2.OnQueueChange += new MessageQueue.QueueChangedEvent(HandleQueueChange);
		}
		// Read positions are kept in parallel with allq, one per queue.
		qpos = new int[allq.Count];
	}

	private Message GetNextMessage()
	{
		Message message = null;
		cqueueid = -1;
		for (int i = 0; i < allq.Count; i++)
		{
			if (allq[i].queue.Count > qpos[i])
			{
				// The strict comparison means a tie keeps the earlier queue: with two heads both
				// dated 5, queue 0 wins.
				if (message == null || message.date < allq[i].queue[qpos[i]].date)
				{
					cqueueid = i;
					message = allq[i].queue[qpos[i]];
				}
			}
		}
		if (message != null)
		{
			// Only the queue that supplied the message moves forward.
			qpos[cqueueid]++;
		}
		return message;
	}

	private void HandleQueueChange()
	{
		scrollView.ResetPosition();
		if (list == null)
		{
			list = new List<MessageEntrySimple>();
		}
		for (int i = 0; i < allq.Count; i++)
		{
			qpos[i] = 0;
		}
		int num = 0;
		// At most 120 rows are shown. Messages marked nohistory are consumed but not counted.
		int num2 = 120;
		while (num < num2)
		{
			Message nextMessage = GetNextMessage();
			if (nextMessage == null)
			{
				break;
			}
			if (!nextMessage.nohistory)
			{
				MessageEntrySimple messageEntrySimple;
				if (num >= list.Count)
				{
					GameObject gameObject = NGUITools.AddChild(gridParent.gameObject, messagePrefab);
					messageEntrySimple = gameObject.GetComponent<MessageEntrySimple>();
					list.Add(messageEntrySimple);
				}
				else
				{
					messageEntrySimple = list[num];
					list[num].gameObject.SetActive(true);
				}
				messageEntrySimple.name = "MessageEntry " + (num + 1);
				// cqueueid was set by the GetNextMessage call above, so it must be read before the
				// next call.
				messageEntrySimple.SetData(nextMessage, allq[cqueueid].company);
				messageEntrySimple.altpos = num;
				num++;
			}
		}
		for (int j = num; j < list.Count; j++)
		{
			list[j].gameObject.SetActive(false);
		}
		gridParent.repositionNow = true;
		scrollView.ResetPosition();
		scrollView.UpdateScrollbars(true);
		StartCoroutine(ResetPos());
	}

	/// <summary>
	/// Resets the scroll position again two frame ends later, once the repositioned table has had
	/// time to lay out.
	/// </summary>
	private IEnumerator ResetPos()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		scrollView.ResetPosition();
		yield break;
	}

	public UIPanel scrollPanel;

	public UIScrollView scrollView;

	public UITable gridParent;

	public GameObject messagePrefab;

	private List<MessageEntrySimple> list;

	private List<Message> displayQueue;

	private int[] qpos;

	private List<MessageQueue> allq;

	private int cqueueid;
}
