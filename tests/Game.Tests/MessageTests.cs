/*
 * Tests how messages reach the player: a contract offer in the feed, the newspaper and the
 * history, a storage-full note kept in the feed, event popups that wait in line and apply their
 * effects only when closed, and the black-market text that pauses the clock. Where a random event
 * popup would take clicks or stop time, the test sets the event chance to zero.
 */
using System.Linq;
using IndustryModel.Data;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Messages: the feed, the history, the newspaper, the event popup and the black-market text.
	/// </summary>
	public class MessageTests
	{
		[Fact]
		public void FeedLeadsToContractsItsSigningMakesTheNewsHistoryKeepsAll()
		{
			Play.Career();
			Play.Game.econt.eventChance = 0f; // no event popup stops the time here
			// Offers come at random; each has its message in the feed until it starts.
			string feed = Play.Run("key Alpha2");
			// This polls up to 60 times with a wait of 1. If no offer comes, the click on its
			// message below fails, since Run asserts that every command finds its target.
			for (int i = 0; i < 60 && !feed.Contains("text \"New contract offer.\""); i++) feed = Play.Run("wait 1", "show");
			// Alpha0 pauses the clock before the message is opened.
			Play.Run("key Alpha0");
			Assert.Contains("oCLE 1", Play.Run("click MessageEntry 1/background", "show"));
			// The offer is signed through its details and the bt0 confirmation. Time then runs
			// until the newspaper reports the signing, and closing the paper leaves no headline.
			Play.Run("click oCLE 1/btDetails", "click btMainAction", "click bt0", "key Alpha1", "wait 13");
			string paper = Play.Show();
			Assert.Contains("lblHeadline \"" + Play.Game.HQ.children[0].name + " signs its first supply contract\"", paper);
			Assert.DoesNotContain("lblHeadline", Play.Run("click paperSerious/win/btClose", "show"));

			string hist = Play.Run("click menu_msghist", "show");
			// This counts every message in the field's, the HQ's and the global queues that is not
			// marked nohistory. The history must list exactly that many entries and none beyond.
			int offers = Play.Game.HQ.children[0].messages.queue.Concat(Play.Game.HQ.messages.queue).Concat(Play.Game.globalmsg.queue).Count(m => !m.nohistory);
			Assert.Contains("MessageEntry " + offers + "\n", hist);
			Assert.DoesNotContain("MessageEntry " + (offers + 1) + "\n", hist);
			Assert.Contains("lblMessage \"New contract offer.\"", hist);
		}

		[Fact]
		public void StorageFullWithItsPopupOffStaysInTheFeed()
		{
			Play.Producing();
			Play.Game.econt.eventChance = 0f;
			Company field = Play.Game.CurrentCompany;
			// Storage is set high so that running time raises msg_storagefull. The loop waits for
			// that message in the field's queue, and the feed must then show its text.
			field.forceCommodityStorage(19990);
			Play.Run("key Alpha1");
			while (!field.messages.queue.Exists(m => m.langkey == "msg_storagefull")) Play.Run("wait 0.1");
			Assert.Contains("text \"Your storage is full. New oil is lost.\"", Play.Show());
		}

		[Fact]
		public void EventPopupRunsItsEventWhenItCloses()
		{
			Play.Career();
			double before = Play.Game.HQ.AccountBalance;
			// CreateEvent shows the popup at once, but the balance does not change while it stays
			// open.
			Play.Game.econt.CreateEvent(Play.Game.tc.CurrentTime, "ev_subsidy");
			string popup = Play.Show();
			Assert.Contains("headline \"Oil subsidy\"", popup);
			Assert.Contains("effects \"Everywhere:\\n- Gain ", popup);
			Assert.Equal(before, Play.Game.HQ.AccountBalance);
			// Events that come while it is open wait behind it, each popup running its own event.
			double reserve = Play.Game.HQ.children[0].site.CurrentReserve;
			Play.Game.econt.CreateEvent(Play.Game.tc.CurrentTime, "ev_gusher");
			Play.Game.econt.CreateEvent(Play.Game.tc.CurrentTime, "ev_storm");
			Assert.Contains("headline \"Oil subsidy\"", Play.Show());
			Play.Run("click EventMessageBig/window/btClose");
			Assert.DoesNotContain("Oil subsidy", Play.Show());
			// Closing the subsidy popup adds between 200000 and 500000. The gusher popup then
			// shows, with the storm behind it.
			Assert.InRange(Play.Game.HQ.AccountBalance - before, 200000, 500000);
			Assert.Contains("headline \"Gusher\"", Play.Show());
			Assert.Contains("headline \"Storm\"", Play.Run("click EventMessageBig/window/btClose", "show"));
			Play.Run("click EventMessageBig/window/btClose");
			// Once both later popups are closed, the field's reserve has grown by between 50000
			// and 150000.
			Assert.InRange(Play.Game.HQ.children[0].site.CurrentReserve - reserve, 50000, 150000);
		}

		[Fact]
		public void BlackMarketOfferIsAnsweredByText()
		{
			Play.Career();
			Play.Run("key Alpha1");
			Company field = Play.Game.HQ.children[0];
			// Storage of 10000 gives the offer barrels to name. Its text must mention credits and
			// barrels, in either order.
			field.forceCommodityStorage(10000);
			field.CreateBlackMarketEvent(true);
			string sms = Play.Show();
			Assert.Matches("lblText \".* credits .* barrels|lblText \".* barrels .* credits", sms);
			// The text pauses the clock. Refusing shows one of two replies, and closing the sms
			// window removes the text and lets time run again.
			Assert.True(Play.Game.tc.Paused);
			Assert.Matches("lblText \"(You said no.|It was a test by the authorities. They like your answer.)\"", Play.Run("click btRefuse", "show"));
			Play.Run("click sms/window/btClose");
			Assert.DoesNotContain("lblText", Play.Show());
			Assert.False(Play.Game.tc.Paused);
		}
	}
}
