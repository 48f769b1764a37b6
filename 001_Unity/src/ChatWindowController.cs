/*
 * Drives the multiplayer chat panel, which switches between an expanded view (message table and
 * input) and a collapsed button with an unread count. New lines are added as table children, only
 * the ten newest are kept, and each new line is scrolled into view after layout. Typed messages go
 * to the network chat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IndustryModel.Tool;

public class ChatWindowController : MonoBehaviour
{

    public GameObject baseObject;
    public static ChatWindowController _i;
    public ChatLine linePrefab;
    #region layout
    [Header("Expanded Panel")]
    public GameObject expanded;
    public UITable chattbl;
    public UIScrollView channelview;
    public UIInput chatInput;
    public UIButton btSendMessage;
    public UIButton btScoreboard;
    public UIButton btClose;

    [Header("Collapsed Panel")]
    public GameObject collapsed;
    public GameObject unreadParent;
    public UILabel unreadCount;
    public UIButton btBig;
    #endregion


    #region Internal Management

    /// <summary>
    /// Holds the instantiated line objects, oldest first, so that the oldest can be removed first.
    /// </summary>
    private Queue linequeue;

    private int unreadmsg;

    /// <summary>
    /// Setting the count also updates the label, and the badge is shown only when the count is
    /// above zero.
    /// </summary>
    public int Unread { get { return unreadmsg; }
        set
        {
            unreadmsg = value;

            //Ui
            unreadCount.text = unreadmsg.ToString();
            unreadParent.SetActive(unreadmsg > 0);
        }
    }

    /// <summary>
    /// Reads the state straight from the expanded panel's active flag. Expanding resets the unread
    /// count to zero and jumps to the latest line.
    /// </summary>
    public bool IsExpanded
    {
        get { return expanded.activeSelf; }
        set
        {
            expanded.SetActive(value);
            collapsed.SetActive(!value);
            if (value)
            {
                //Clear unread messages, scroll to latest one
                Unread = 0;
                ScrollToLatest();
            }
        }
    }
    #endregion

    void Start()
    {

        //Hide in a single player game
        if (NetworkTools.IsNetworkGame == false)
        {
            //Hide this entire enchilada!
            baseObject.SetActive(false);
            // In a single-player game the whole panel is disabled, and Start returns before the
            // static instance is set.
            gameObject.SetActive(false);
            return;
        }
        _i = this;

        //Init
        linequeue = new Queue();

        //close
        IsExpanded = false;
        Unread = 0;

        //Binds
        EventDelegate.Add(btBig.onClick, ExpandChat);
        EventDelegate.Add(btClose.onClick, CollapseChat);
        EventDelegate.Add(btSendMessage.onClick, SendChatMessage);
        EventDelegate.Add(chatInput.onSubmit, SendChatMessage);
    }

    /// <summary>
    /// In a network game the text is sent and the input cleared. Otherwise the text is echoed
    /// locally under a fixed sender name, and the input keeps its text.
    /// </summary>
    void SendChatMessage()
    {
        //Send message to other peers
        if (NetworkTools.IsNetworkGame)
        {
            //send
            IngameChat._i.SendChatMessage(chatInput.value);

            //Clear chat
            chatInput.value = string.Empty;
        }
        else
            AddChatLine("debugsender", chatInput.value);
    }

    void ExpandChat()
    {
        IsExpanded = true;
    }

    void CollapseChat()
    {
        IsExpanded = false;
    }

    void ScrollToLatest()
    {
        channelview.ResetPosition();
        channelview.SetDragAmount(0, 1, true);
    }

    /// <summary>
    /// Waits for two end-of-frame points so the table can place the new line, then scrolls by the
    /// height of cl.parent plus the table's vertical padding.
    /// </summary>
    System.Collections.IEnumerator ScrollByLine(ChatLine cl)
    {
        //Wait for two frames
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        channelview.Scroll(-cl.parent.height - chattbl.padding.y);
    }

    /// <summary>
    /// Add a new chatline
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="msg">Message.</param>
    public void AddChatLine(string sender, string msg)
    {
        //Add the rendering element
        GameObject go = NGUITools.AddChild(chattbl.gameObject, linePrefab.gameObject);
        ChatLine cl = go.GetComponent<ChatLine>();
        cl.SetData(sender, msg);

        //Add to queue
        linequeue.Enqueue(go);

        //Cleanup old
        CleanQueue();

		//Rearrange
		chattbl.repositionNow = true;

        //Scroll into view when it is instanced
        StartCoroutine(ScrollByLine(cl));

        //Count unread
        if(IsExpanded == false)
            Unread++;
    }

    /// <summary>
    /// Removes all lines exceeding the maxline count
    /// </summary>
    private void CleanQueue()
    {
        // With a limit of 10, adding an eleventh line destroys the oldest one at once.
        while(linequeue.Count > 10)
        {
            GameObject go = (linequeue.Dequeue() as GameObject);
            DestroyImmediate(go);
        }
    }
}
