/*
 * Keeps two message lists. queue holds messages whose date has arrived, newest first, and
 * futurequeue holds future-dated ones until Update moves them over. Every add first drops expired
 * messages, and every message gets a running unique id. Update and AddMessage collect their
 * changes and then raise OnQueueChange, OnMessageRemoved and OnMessageAdded at most once each. A
 * message expires when its own expire time has passed (if doexpire is set) or when it is older
 * than MessageExpirationTimeout days, and only while DoExpire is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace IndustryModel.Data
{
    [Serializable]
    public class MessageQueue
    {
        public List<Message> queue;
        public List<Message> futurequeue;
        [NonSerialized, XmlIgnore]
        public Company company;
        public float MessageExpirationTimeout;
        public bool DoExpire;

        /// <summary>
        /// Starts at 1 on construction and goes up for every added message, whether present or
        /// future.
        /// </summary>
        int uidcounter;

        public MessageQueue()
        {
            queue = new List<Message>();
            futurequeue = new List<Message>();
            uidcounter = 1;
            MessageExpirationTimeout = 180;
            DoExpire = true;

        }

        /// <summary>
        /// Removes in place and advances the index only when it keeps an entry. With a timeout of
        /// 180, a message dated 200 days before ctime is removed even when its doexpire is false.
        /// With doevent false, only the return value reports the removal.
        /// </summary>
        bool CheckMessageExpiration(DateTime ctime, bool doevent = true)
        {
            if (!DoExpire)
                return false;

            int i = 0;
            DateTime oldest = ctime.AddDays(-MessageExpirationTimeout);

            bool removed = false;

            while (i < queue.Count)
            {
                if ((queue[i].doexpire && queue[i].expire < ctime) || queue[i].date < oldest)
                {
                    queue.RemoveAt(i);
                    removed = true;
                }
                else
                    i++;
            }
            if (removed && doevent)
            {
                NotifyQueueChange();
                NotifyRemoved();
            }
            return removed;
        }

        #region Handler

        public delegate void QueueChangedEvent();
        public event QueueChangedEvent OnQueueChange;
        public delegate void QueueChangedEventSelf(MessageQueue m);
        public event QueueChangedEventSelf OnMessageAdded;
        public event QueueChangedEventSelf OnMessageRemoved;

        void NotifyQueueChange()
        {
            if (OnQueueChange != null)
                OnQueueChange();
        }
        void NotifyAdded()
        {
            if (OnMessageAdded != null)
                OnMessageAdded(this);
        }
        void NotifyRemoved()
        {
            if (OnMessageRemoved != null)
                OnMessageRemoved(this);
        }
        #endregion
        /// <summary>
        /// Expires messages and moves due future messages through AddMessage with events off, then
        /// raises each event once for the whole batch.
        /// </summary>
        public void Update(DateTime ctime)
        {
            bool doevent = CheckMessageExpiration(ctime, false);
            bool removed = doevent;
            bool addedsomething = false;
            int i = 0;
            while (i < futurequeue.Count)
            {
                if (futurequeue[i].date <= ctime)
                {
                    AddMessage(ctime, futurequeue[i], false);
                    futurequeue.RemoveAt(i);
                    doevent = true;
                    addedsomething = true;
                }
                else
                    i++;
            }
            if (doevent)
                NotifyQueueChange();
            if (removed)
                NotifyRemoved();
            if (addedsomething)
                NotifyAdded();
        }

        public void AddMessage(DateTime ctime, int prio, string msg, Message.Area a)
        {
            AddMessage(ctime, new Message(ctime, prio, msg, a, 180), true);
        }
        /// <summary>
        /// Here removed first records expiry and then doubles as the "queue changed" flag once a
        /// message goes into queue; removal keeps the original expiry result.
        /// </summary>
        public void AddMessage(DateTime ctime, Message m, bool doevent = true)
        {
            bool removed = CheckMessageExpiration(ctime, false);
            bool removal = removed;
            bool doadd = false;
            m.uniqueid = uidcounter++;
            if (m.date <= ctime)
            {
                // Inserting at index 0 keeps the newest message first.
                queue.Insert(0, m);
                removed = true;
                doadd = true;
            }
            else
                futurequeue.Add(m);
            if (doevent && removed)
                NotifyQueueChange();
            if (doevent && removal)
                NotifyRemoved();
            if (doevent && doadd)
                NotifyAdded();
        }

        /// <summary>
        /// Highest priority in queue, or 0 when the queue is empty or no priority is above 0.
        /// </summary>
        public int TopPriority
        {
            get
            {
                int top = 0;
                foreach (Message m in queue)
                    if (m.priority > top)
                        top = m.priority;
                return top;
            }
        }

        /// <summary>
        /// Same as TopPriority but counts only unread messages.
        /// </summary>
        public int TopPriorityUnread
        {
            get
            {
                int top = 0;
                foreach (Message m in queue)
                    if (m.priority > top && !m.read)
                        top = m.priority;
                return top;
            }
        }

    }
}
