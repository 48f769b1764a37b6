/*
 * Merges per-company message queues and a global queue into a short on-screen list, and routes
 * important messages into popups. Each queue in allq has a read cursor in qpos at the same index;
 * GetNextMessage takes the latest-dated message at any cursor and advances that cursor, and
 * HandleQueueChange rebuilds the list from up to four such picks whenever a queue signals a
 * change. Start must run before InitSiteQueues, and GQ must be set before it too. Popups pass
 * through a static queue that holds them while the screen is locked, a big message is visible,
 * build mode is on or earlier popups wait; ShowNextHPMessage releases one at a time. Global events
 * are remembered in shownEvents until EventMessageBig reports back through HandleMsgBigCallback.
 */
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Event;
using IndustryModel.Tool;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DarkTonic.MasterAudio;
using UnityEngine;

public class MessageControl : MonoBehaviour
{
    public UISprite spMessageColor, spWindowMessageColor;
    public Translate lblMainMessage;
    public GameObject orderMessages, gMessagePrefab;
    public UIPanel scrollPanel;
    public UIScrollView scrollView;
    public float vertPadding = 3, messageDisplayDelay = 5;
    public UIWidget entryWidthConstraint;
    public int minWidth = 200, leftAnchor = 380;
    public Color[] messageColor = new Color[] { Color.black };
    public string[] prioritySprite;
    public UIButton btFullHistory;
    public string sndNewContract, sndDlgContract, sndDlgBank, sndDlgSafety;
    public EventMessageBig bigMsg;

    /// <summary>
    /// Pool of list rows, reused by index and deactivated past the current count rather than
    /// destroyed.
    /// </summary>
    List<MessageEntry> list;
    /// <summary>
    /// Pending messages for the main label; AddDisplayQueue drops entries of lower priority than a
    /// newly added one.
    /// </summary>
    List<Message> displayQueue;
    /// <summary>
    /// One read cursor per queue in allq, at the same index; both must stay the same length, which
    /// UpdateSiteQueues keeps by growing them together.
    /// </summary>
    int[] qpos;
    List<MessageQueue> allq;
    /// <summary>
    /// Static so ShowHPMessage and ShowNextHPMessage work without an instance; each Start replaces
    /// it with an empty queue, dropping anything still pending.
    /// </summary>
    private static Queue<HighPriorityMessage> HighPriorityQueue;
    MessageQueue globqueue;

    /// <summary>
    /// Message shown in the main label; HideMessage compares its uniqueid to decide whether to
    /// clear it.
    /// </summary>
    Message cmsg;
    /// <summary>
    /// Index into allq of the queue the last GetNextMessage result came from, or -1 when there was
    /// none; HandleQueueChange reads it right after each call.
    /// </summary>
    int cqueueid;
    GameEvent currentEvent;
    /// <summary>
    /// Events whose popup has been shown, in show order, each waiting for its callback.
    /// </summary>
    Queue<GameEvent> shownEvents = new Queue<GameEvent>();

    public MessageQueue GQ
    {
        get
        {
            return globqueue;
        }
        set
        {
            // Setting goes through SetGlobalMessageQueue, so event handlers move to the new queue
            // and it is processed at once.
            SetGlobalMessageQueue(value);
        }
    }

    /// <summary>
    /// Queue order in allq is the HQ queue, then each child's, then the global one. The global
    /// queue joins only after the subscription loop, because SetGlobalMessageQueue already hooked
    /// it to HandleGlobalQueueChange, which calls HandleQueueChange itself.
    /// </summary>
    public void InitSiteQueues(MainCompany mc)
    {
        mc.messages.company = mc;
        allq.Add(mc.messages);
        foreach (Company c in mc.children)
        {
            c.messages.company = c;
            allq.Add(c.messages);
        }
        foreach (MessageQueue mq in allq)
        {
            mq.OnQueueChange += HandleQueueChange;
        }
        globqueue.company = null;
        allq.Add(globqueue);

        Debug.Log("Initializing Site Queues, got " + allq.Count);
        // Cursors are sized once every queue is added, for example an HQ with three children gives
        // five queues and five cursors.
        qpos = new int[allq.Count];

        HandleQueueChange();
    }

    public void UpdateSiteQueues(MainCompany mc)
    {
        // Only the current game's HQ triggers a rebuild of the queue set.
        if (mc != GameControl.inst.game.HQ)
        {
            return;
        }
        List<MessageQueue> newlist = new List<MessageQueue>();
        foreach (Company c in mc.children)
        {
            c.messages.company = c;
            // The Contains check lets repeated calls add only children not seen before, leaving
            // existing cursors untouched.
            if (!allq.Contains(c.messages))
            {
                allq.Add(c.messages);
                newlist.Add(c.messages);
            }
        }
        if (newlist.Count > 0)
        {
            // New queues are appended to allq, so copying the old cursors and appending a zero for
            // each keeps qpos aligned. No list rebuild happens here; the new queues first appear
            // on the next change event.
            var tqpos = new List<int>();
            tqpos.AddRange(qpos);
            foreach (MessageQueue mq in newlist)
            {
                mq.OnQueueChange += HandleQueueChange;
                tqpos.Add(0);
            }

            qpos = tqpos.ToArray();
        }
    }

    void Start()
    {
        allq = new List<MessageQueue>();
        list = new List<MessageEntry>();

        displayQueue = new List<Message>();
        EventDelegate.Add(btFullHistory.onClick, OpenMessageHistory);
        // The callback is a static slot, so the instance whose Start runs last receives it.
        EventMessageBig.callback = HandleMsgBigCallback;
        HighPriorityQueue = new Queue<HighPriorityMessage> ();
    }

    private void OpenMessageHistory()
    {
        WindowMCP.inst.ShowWindow("msghist");
    }

    [ContextMenu("Debug")]
    void FillDebugData()
    {
        globqueue.AddMessage(new DateTime(2000, 1, 5), 0, "win_headline_buybuilding", Message.Area.building);
        Message m = new Message(new DateTime(2000, 2, 3), 0, "dialog_confirmbuymachine", Message.Area.building, 180);
        m.data = new string[] { "Maschinderl", "123.123.123" };
        allq[0].AddMessage(m.date, m, true);
        allq[1].AddMessage(new DateTime(2000, 3, 20), 0, "caption_deliverytime", Message.Area.building);
        allq[2].AddMessage(new DateTime(2000, 3, 21), 0, "win_headline_buybuilding", Message.Area.building);


        allq[3].AddMessage(new DateTime(2000, 1, 5), 0, "win_headline_buybuilding", Message.Area.building);
        m = new Message(new DateTime(2000, 2, 3), 0, "dialog_confirmbuymachine", Message.Area.building, 180);
        m.data = new string[] { "Drodumdal", "123.123.123" };
        allq[3].AddMessage(m.date, m, true);
        allq[2].AddMessage(new DateTime(2000, 3, 20), 0, "caption_deliverytime", Message.Area.building);
        allq[1].AddMessage(new DateTime(2000, 3, 21), 0, "win_headline_buybuilding", Message.Area.building);
        allq[0].AddMessage(new DateTime(2000, 1, 5), 0, "win_headline_buybuilding", Message.Area.building);
    }

    void SetGlobalMessageQueue(MessageQueue val)
    {
        if (globqueue != null)
        {
            // The old queue is unhooked first so it no longer triggers this handler after
            // replacement.
            globqueue.OnQueueChange -= HandleGlobalQueueChange;
        }
        globqueue = val;
        globqueue.OnQueueChange += HandleGlobalQueueChange;

        HandleGlobalQueueChange();
    }

    /// <summary>
    /// Checks whether a HighPriority message is present and needs to be shown to the user.
    /// If yes, shows the msg before the regular queue handling takes place.
    /// </summary>
    void HandleGlobalQueueChange()
    {
        // Only the head of the global queue is checked. An unread head is marked read before
        // showing, so later change events do not show it again; it is passed on without an
        // IsHighPriorityMessage check, and areas that ShowHighPriorityMessage does not handle
        // produce no popup.
        if (globqueue.queue.Count > 0 && !globqueue.queue[0].read)
        {
            Message m = globqueue.queue[0];
            m.read = true;
            ShowHighPriorityMessage(m);
        }

        HandleQueueChange();
    }

    public void OnCurrentCompanyChanged()
    {
        // Before Start there are no rows to update.
        if (list == null)
        {
            //not yet initialized
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            list[i].UpdateCurrentCompany();
        }
    }

    /// <summary>
    /// A merge across queues by date: for example, with heads dated 20 March in queue 1 and 21
    /// March in queue 2, queue 2's message is returned and qpos[2] becomes 1, so the next call
    /// compares 20 March with queue 2's next entry. On equal dates the lower queue index wins,
    /// because the comparison is strict.
    /// </summary>
    Message GetNextMessage()
    {
        Message m = null;
        cqueueid = -1;
        for (int i = 0; i < allq.Count; i++)
        {
            // A queue whose cursor has passed its last message is skipped.
            if (allq[i].queue.Count <= qpos[i])
            {
                continue;
            }

            if (m == null || m.date < allq[i].queue[qpos[i]].date)
            {
                cqueueid = i;
                m = allq[i].queue[qpos[i]];
            }
        }
        if (m != null)
        {
            qpos[cqueueid]++;
        }
        return m;
    }

    void HandleQueueChange()
    {
        scrollView.ResetPosition();

        if (list == null)
        {
            list = new List<MessageEntry>();
        }

        GameObject obj;
        MessageEntry me;
        // Cursors restart at zero on every rebuild, so the list is built from the queue heads each
        // time.
        for (int i = 0; i < allq.Count; i++)
        {
            qpos[i] = 0;
        }
        // maxcnt caps the visible rows at four; skipped nohistory messages and the one popup
        // message do not raise cnt, so more than four messages can be consumed.
        int cnt = 0, maxcnt = 4;
        Message hqmothermsg = null;
        int colorcnt = 0;
        var bsb = new StringBuilder();
        while (cnt < maxcnt)
        {
            Message m = GetNextMessage();
            if (m == null)
            {
                break;
            }

            // nohistory messages never get a row. The first unread one met while no popup is
            // chosen is still marked read, and if it is high priority it becomes the popup.
            if (m.nohistory)
            {
                bsb.AppendLine("Skipping Message " + m + ", has nohistory");
                if (hqmothermsg == null && !m.read)
                {
                    //If we find one, set it to read by the system... is a bit hacky, but otherwise we'd show some regular message
                    m.read = true;
                    if (IsHighPriorityMessage(m))
                    {
                        hqmothermsg = m;
                        bsb.AppendLine("... but setting it as 'newmsg'");
                    }
                }
                continue;
            }

            // The achievement check runs only for unread messages from child companies, not for
            // the HQ (a MainCompany) or the global queue (company null).
            if (!m.read && allq[cqueueid].company != null && !(allq[cqueueid].company is MainCompany))
            {
                bsb.AppendLine("Checking for Achievements");
                if (MCP.i.stats != null)
                {
                    MCP.i.stats.CheckFieldAchievement(m, (allq[cqueueid].company));
                }
            }

            // Only the first unread high-priority message per rebuild becomes the popup and gets
            // no row; later unread high-priority messages take the else branch, are marked read
            // and shown as ordinary rows without a popup.
            if (hqmothermsg == null && !m.read && IsHighPriorityMessage(m))
            {
                m.read = true;
                hqmothermsg = m;
                bsb.AppendLine("Found HP-Message, setting it as 'newmsg': " + m);
                continue;
            }
            else if (!m.read)
            {
                // These side effects run once per message, since the message is marked read after
                // them.
                if (m.area == Message.Area.building && m.detail == "drilldone")
                {
                    TutorialControl.Event("msg_drilldone");
                    //Only update if the drill completed on the site I am watching.
                    if (allq[cqueueid].company == SceneManager._i.cscene.cc)
                    {
                        SceneManager._i.cscene.bp.UpdateHeatmapTexture(false);
                    }
                }
                if (m.area == Message.Area.building && m.detail == "unitcomplete")
                {
                    // detaildata is cast to an object array whose first element supplies the
                    // tutorial event suffix.
                    TutorialControl.Event("msg_unitcomplete_" + (((object[])m.detaildata)[0] as string));
                    if (allq[cqueueid].company is MainCompany)
                    {
                        MCP.i.stats.CheckHQAchievement(allq[cqueueid].company as MainCompany);
                    }
                }
                if (m.area == Message.Area.building && m.detail == "removeobstacle" && allq[cqueueid].company == SceneManager._i.cscene.cc)
                {
                    SceneManager._i.cscene.bp.RemoveObstacle(((object[])m.detaildata)[0] as string);                    
                }

                m.read = true;
            }

            if (cnt >= list.Count)
            {
                obj = NGUITools.AddChild(orderMessages, gMessagePrefab);
                me = obj.GetComponent<MessageEntry>();
                list.Add(me);
            }
            else
            {
                me = list[cnt];
                list[cnt].gameObject.SetActive(true);
            }

            me.Cont = this;
            me.name = "MessageEntry " + (cnt + 1);
            me.ScrollView = scrollView;
            // Row colours follow row order and the last colour repeats: with two colours, rows one
            // to four get the first, second, second and second.
            if (messageColor == null)
            {
                me.SetData(m, allq[cqueueid].company, Color.black);
            }
            else
            {
                me.SetData(m, allq[cqueueid].company, messageColor[colorcnt]);
                if (messageColor.Length > colorcnt + 1)
                {
                    colorcnt++;
                }
            }

            cnt++;
        }
        // Rows left over from a longer earlier list are hidden.
        for (int i = cnt; i < list.Count; i++)
        {
            list[i].gameObject.SetActive(false);
        }
        // The popup is raised only after all rows are built.
        if (hqmothermsg != null)
        {
            bsb.AppendLine("Showing newmsg!");
            ShowHighPriorityMessage(hqmothermsg);
        }
        Debug.Log("MessageControl Messaging log:\n" + bsb.ToString());
        RepositionChildren();
        scrollView.ResetPosition();
        scrollView.UpdateScrollbars(true);
        // A second reset at the end of the frame runs after the layout has settled.
        StartCoroutine(ResetPos());
    }

    private void PlaySound(string which)
    {
        if (!string.IsNullOrEmpty(which))
        {
            MasterAudio.PlaySound(which);
        }
    }

    /// <summary>
    /// Some categories depend on player settings: machine, building and storage messages count only
    /// above priority 3 and with apBreakdownAcc or apStorage set. For example, a contract message
    /// of priority 2 qualifies while priority 1 does not.
    /// </summary>
    public static bool IsHighPriorityMessage(Message m)
    {
        return m.area == Message.Area.bank ||
        (m.area == Message.Area.contract && m.priority > 1) ||
        m.area == Message.Area.safety || (m.area == Message.Area.general && m.priority > 3) ||
        m.area == Message.Area.achievement ||
        m.area == Message.Area.gevent ||
        ((m.area == Message.Area.machine || m.area == Message.Area.building) && m.priority > 3 && PersistentDataController.general.apBreakdownAcc) ||
        (m.area == Message.Area.storage && m.priority > 3 && PersistentDataController.general.apStorage);
    }

    /// <summary>
    /// Each area is tested in its own if rather than an else chain; as a message has one area and
    /// general priorities 4 and 5 are separate checks, at most one branch applies.
    /// </summary>
    void ShowHighPriorityMessage(Message m)
    {
        if (m.area == Message.Area.bank)
        {
            // Bank priority 4 shows red, anything else green; the character defaults to girl_09,
            // with girl_08 for priority 5 and girl_07 for priority 2.
            string bg = m.priority == 4 ? "red" : "green";
            string chara = "girl_09";
            if (m.priority == 5)
            {
                chara = "girl_08";
            }
            if (m.priority == 2)
            {
                chara = "girl_07";
            }
            DisplayHighPriorityMessage(m.langkey, m.data as object[], chara, bg, sndDlgBank);

            // Bank messages pause time only when the apBank setting is on, and only after the
            // popup is handed to ShowHPMessage.
            if (PersistentDataController.general.apBank)
            {
                TimeController.inst.Paused = true;
            }
        }        
        if (m.area == Message.Area.contract && m.priority > 1)
        {
            // Contract popups are red for priority 4, green for priority 2 and white otherwise.
            string bg = "white";
            if (m.priority == 4) bg = "red";
            if (m.priority == 2) bg = "green";
            string chara = "girl_10";
            if (m.priority == 4) chara = "girl_12";
            if (m.priority == 3) chara = "girl_06";

            DisplayHighPriorityMessage(m.langkey, m.data as object[], chara, bg, sndDlgContract);
        }
        if (m.area == Message.Area.safety)
        {
            DisplayHighPriorityMessage(m.langkey, m.data as object[], "boy_03", "red", sndDlgSafety);

            if (PersistentDataController.general.apBreakdownAcc)
            {
                TimeController.inst.Paused = true;
            }
        }
        if (m.area == Message.Area.gevent)
        {
            ExecuteGlobalEvent(m);
        }
        if ((m.area == Message.Area.machine || m.area == Message.Area.building) && m.priority > 3 && PersistentDataController.general.apBreakdownAcc)
        {
            TimeController.inst.Paused = true;
            DisplayHighPriorityMessage(m.langkey, m.data as object[], "boy_06", "red", sndDlgSafety);
        }
        if (m.area == Message.Area.storage && m.priority > 3 && PersistentDataController.general.apStorage)
        {
            TimeController.inst.Paused = true;
            DisplayHighPriorityMessage(m.langkey, m.data as object[], "boy_08", "white");
        }
        
        // A priority-5 general message pauses time for any langkey, but it shows a popup only for
        // the depletion key.
        if (m.area == Message.Area.general && m.priority == 5)
        {
            TimeController.inst.Paused = true;
            if (m.langkey == "msg_oilfielddepleted")
            {
                DisplayHighPriorityMessage(m.langkey, m.stringdata, "boy_06", "red");
            }
        }
        if (m.area == Message.Area.general && m.priority == 4)
        {
            TimeController.inst.Paused = true;
            DisplayHighPriorityMessage(m.langkey, m.stringdata, "boy_12", "red");
        }                
        if (m.area == Message.Area.achievement)
        {
            ShowHPMessage(delegate ()
            {
                AchievementWindow.inst.ShowAchievement(m.detail);
            });
        }
    }
    
    /// <summary>
    /// Each data item is translated through its ToString, with nulls becoming empty strings, and
    /// the final text is built now; only the display is deferred through ShowHPMessage. The header
    /// variant is used when a key with the "_hl" suffix exists.
    /// </summary>
    void DisplayHighPriorityMessage(string langkey, object[] ddata, string chara, string bg = "white", string snd = "")
    {
        // loca cannot take the object parameters because of ambiguous function resolve :(
        string finaltext;
        if (ddata != null)
        {
            var tData = new string[ddata.Length];
            for (var i = 0; i < ddata.Length; i++)
            {
                if (ddata[i] != null)
                    tData[i] = Loca.Get(ddata[i].ToString());
                else
                    tData[i] = string.Empty;
            }
            finaltext = Loca.Get(langkey, tData);
        }
        else
        {
            finaltext = Loca.Get(langkey);
        }

        ShowHPMessage(delegate ()
        {
            //display a second header label only if header exists
            if (IndustryModel.Loca.Contains(langkey + "_hl"))
            {
                EventMessage.Show(langkey + "_hl", finaltext, chara, bg);
            }
            else
            {
                EventMessage.Show(finaltext, chara, bg);
            }

            if (!string.IsNullOrEmpty(snd))
            {
                PlaySound(snd);
            }
        });
    }

    /// <summary>
    /// Wraps a popup callback so it can wait in HighPriorityQueue.
    /// </summary>
    private struct HighPriorityMessage
    {
        public SimpleCallback showmsg;
    }

    public delegate void SimpleCallback();

    public static void ShowHPMessage(SimpleCallback cb)
    {
        // The Count check keeps order: while any popup is waiting, a new one queues behind it
        // instead of showing first.
        if (!WindowMCP.ScreenLocked && !EventMessageBig.Visible && !BuildMode.BuildingModeActive && HighPriorityQueue.Count == 0)
        {
            cb();
        }
        else
        {
            HighPriorityQueue.Enqueue(new HighPriorityMessage()
            {
                showmsg = cb
            });
            Debug.Log("ShowHPMessage: Enqueueing message, current count " + HighPriorityQueue.Count);
        }
    }

    /// <summary>
    /// Runs one waiting popup per call and returns whether one ran; it returns false while the
    /// queue has not been created yet.
    /// </summary>
    public static bool ShowNextHPMessage()
    {
        if (HighPriorityQueue == null)
        {
            return false;
        }
        if (HighPriorityQueue.Count > 0)
        {
            var hpm = HighPriorityQueue.Dequeue();
            Debug.Log("ShowNextHPMessage: Showing Next message, current remaining count " + HighPriorityQueue.Count);
            hpm.showmsg();
            return true;
        }
        Debug.Log("ShowNextHPMessage: no more messages, returning false");
        return false;
    }

    /// <summary>
    /// Reads the GameEvent from the first data element; a failing cast or read is logged and leaves
    /// no popup. The description text is built by area type: a field event uses the company name
    /// and its site's region, a region event uses the first area.
    /// </summary>
    void ExecuteGlobalEvent(Message m)
    {
        bool eventerror = false;
        try
        {
            currentEvent = (((object[])m.data)[0] as GameEvent);
            GlobalTools.LogInfo("ExecGlobalEvent: Executing GameEvent " + currentEvent.bid);
        }
        catch
        {
            GlobalTools.LogError("ExecGlobalEvent: Failed executing gameevent, data.length is " + ((object[])m.data).Length);
            eventerror = true;
        }

        string bigmessage = string.Empty;
        if (!eventerror)
        {
            if (currentEvent.be.affectedArea == BaseEvent.AreaType.field)
            {
                if (currentEvent.actualCompany != null && !(currentEvent.actualCompany is MainCompany))
                {
                    string acname = currentEvent.actualCompany.name;
                    string region = Loca.Get("region_" + (currentEvent.actualCompany.site as Site).Region);
                    bigmessage = Loca.Get(currentEvent.be.description, new string[] { acname, region });
                }
                else
                {
                    if (currentEvent.actualCompany == null)
                        GlobalTools.LogError("ExecGlobalEvent Error: No company defined on field-type event");
                    else
                        GlobalTools.LogError("ExecGlobalEvent Error: Company defined on field-type event is MainCompany!");

                    bigmessage = Loca.Get(currentEvent.be.description, new string[] { string.Empty, string.Empty });
                }
            }
            else if (currentEvent.be.affectedArea == BaseEvent.AreaType.region)
            {
                if (currentEvent.actualArea.Count > 0)
                {
                    string region = Loca.Get("region_" + currentEvent.actualArea[0]);
                    bigmessage = Loca.Get(currentEvent.be.description, region);
                }
                else
                {
                    GlobalTools.LogError("ExecGlobalEvent Error: No actualArea defined on Region-Type event");
                    bigmessage = Loca.Get(currentEvent.be.description, string.Empty);
                }
            }
            else
            {
                bigmessage = Loca.Get(currentEvent.be.description);
            }
            // ev is captured locally because later events can overwrite currentEvent before this
            // deferred popup runs; the delegate restores it.
            GameEvent ev = currentEvent;
            ShowHPMessage(delegate ()
            {
                currentEvent = ev;
                shownEvents.Enqueue(ev);
                try
                {
                    string effecttext;
                    effecttext = CompileEffectMessage();
                    if (!string.IsNullOrEmpty(effecttext))
                    {
                        bigMsg.ShowEffectMessage(currentEvent.be.caption, bigmessage, currentEvent.be.image, effecttext);
                    }
                    else
                    {//shouldnt ever happen, only no effect event
                        bigMsg.ShowSimpleMessage(currentEvent.be.caption, bigmessage, currentEvent.be.image);
                    }
                }
                catch (System.Exception e)
                {
                    GlobalTools.LogError("ExecGlobalEvent Error: Failed compiling effects, " + e.Message + "\n" + e.StackTrace);
                    bigMsg.ShowSimpleMessage(currentEvent.be.caption, bigmessage, currentEvent.be.image);
                }

                SceneManager._i.worldMap.UpdateMapInfo();
            });
            // In network games the event runs immediately; otherwise it runs in
            // HandleMsgBigCallback.
            if (NetworkTools.IsNetworkGame)
            {
                currentEvent.ExecuteEvent(GameControl.inst.game);
            }
        }
        
        ((object[])m.data)[0] = null;
        m.nohistory = true;
    }

    /// <summary>
    /// Takes the oldest shown event, as popups close in the order they were shown; the next queued
    /// popup is already shown when this runs.
    /// </summary>
    void HandleMsgBigCallback(int res)
    {
        GameEvent ev = shownEvents.Dequeue();
        if (!NetworkTools.IsNetworkGame)
        {
            ev.ExecuteEvent(GameControl.inst.game);
        }
    }

    /// <summary>
    /// Returns empty when no effect is visible. Otherwise every effect with a non-empty caption
    /// gets a line, visible or not, and the lines are wrapped in a field, region or global
    /// template.
    /// </summary>
    private string CompileEffectMessage()
    {
        string effecttext = string.Empty;
        bool foundvisibleeffect = false;
        foreach (var effect in currentEvent.actualEffect)
        {
            if (effect.IsVisible)
            {
                foundvisibleeffect = true;
                break;
            }
        }

        if (!foundvisibleeffect)
        {
            return effecttext;
        }
        StringBuilder sb = new StringBuilder();
        foreach (var effect in currentEvent.actualEffect)
        {
            if (effect.Caption != string.Empty)
            {
                sb.AppendLine(Loca.Get("effect_template", Loca.Get(effect.Caption, GlobalTools.nf(effect.value))));
            }
        }

        if (sb.Length == 0)
        {
            return effecttext; //only non-visible effects!
        }

        if (currentEvent.be.affectedArea == BaseEvent.AreaType.field)
        {
            string acname = currentEvent.actualCompany.name;
            string region = Loca.Get("region_" + (currentEvent.actualCompany.site as Site).Region);
            effecttext = Loca.Get("event_effects_field", acname, region, sb.ToString().TrimEnd());
        }
        else if (currentEvent.be.affectedArea == BaseEvent.AreaType.region)
        {
            // A region list of two gives "A, B" under the multiregion key; an empty list also uses
            // that key with an empty region string.
            string keystr = currentEvent.actualArea.Count == 1 ? "event_effects_singleregion" : "event_effects_multiregion";
            string regions = string.Empty;
            if (currentEvent.actualArea.Count == 1)
            {
                regions = Loca.Get("region_" + currentEvent.actualArea[0]);
            }
            else
            {
                for (int j = 0; j < currentEvent.actualArea.Count; j++)
                {
                    regions += Loca.Get("region_" + currentEvent.actualArea[j]);
                    if (j != currentEvent.actualArea.Count - 1)
                    {
                        regions += ", ";
                    }
                }
            }
            effecttext = Loca.Get(keystr, regions, sb.ToString().TrimEnd());
        }
        else
        {
            effecttext = Loca.Get("event_effects_global", sb.ToString().TrimEnd());
        }

        return effecttext;
    }

    /// <summary>
    /// Set elsewhere; CheckResort consumes it once per frame.
    /// </summary>
    public bool NeedResort
    {
        get;
        set;
    }

    /// <summary>
    /// Removes queued entries of lower priority than the new one, then appends it: priorities
    /// [3,1,2] plus a new 2 give [3,2,2].
    /// </summary>
    void AddDisplayQueue(Message m)
    {
        int i = 0;
        while (i < displayQueue.Count)
        {
            if (displayQueue[i].priority < m.priority)
            {
                displayQueue.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
        displayQueue.Add(m);
    }

    private void SetPriorityBars()
    {
        int prior = 0;
        if (cmsg != null)
            prior = cmsg.priority;
        // prioritySprite is indexed by priority, with index 0 when no message is shown, so it
        // needs an entry for the highest priority used.
        spMessageColor.spriteName = prioritySprite[prior];
        spWindowMessageColor.spriteName = prioritySprite[prior];
    }

    void SetCMessage(Message m)
    {
        cmsg = m;
        if (m == null)
        {
            lblMainMessage.GetComponent<UILabel>().text = string.Empty;
            lblMainMessage.langkey = string.Empty;
        }
        else
        {
            // Priority-1 contract messages play the new-contract sound when one is configured.
            if (m.area == Message.Area.contract && m.priority == 1 && !string.IsNullOrEmpty(sndNewContract))
            {
                MasterAudio.PlaySound(sndNewContract);
            }
            lblMainMessage.SetKeyParams(cmsg.langkey, cmsg.stringdata);
            // The uniqueid lets a timer left over from an earlier message pass without clearing a
            // newer one.
            StartCoroutine(HideMessage(cmsg.uniqueid));
        }
        SetPriorityBars();
    }

    /// <summary>
    /// Shows the next queued message, or blanks the label when none is queued.
    /// </summary>
    void ClearMessage()
    {
        if (displayQueue.Count == 0)
        {
            SetCMessage(null);
        }
        else
        {
            SetCMessage(displayQueue[0]);
            displayQueue.RemoveAt(0);
        }
    }

    IEnumerator HideMessage(int uid)
    {
        yield return new WaitForSeconds(messageDisplayDelay);
        if (cmsg != null && cmsg.uniqueid == uid)
        {
            ClearMessage();
        }
    }

    IEnumerator ResetPos()
    {
        yield return new WaitForEndOfFrame();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Stacks active rows downward: with Height 40 and vertPadding 3, rows sit at 0, -43 and -86.
    /// </summary>
    public void RepositionChildren()
    {
        float cpos = 0;
        foreach (MessageEntry m in list)
        {
            if (m.gameObject.activeSelf)
            {
                m.transform.localPosition = new Vector3(-6f, cpos);
                cpos -= (m.Height + vertPadding);
            }
        }
        scrollView.UpdateScrollbars(true);
    }

    void OnEnable()
    {
        StartCoroutine(CheckResort());
    }

    /// <summary>
    /// Loops for as long as the coroutine lives and is started anew on each OnEnable, so resorts
    /// requested during a frame are applied at its end.
    /// </summary>
    IEnumerator CheckResort()
    {
        while (true)
        {
            if (NeedResort)
            {
                NeedResort = false;
                RepositionChildren();
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
