/*
 * A hidden temporary effect that is not tied to a region and chains events. When it is removed, it
 * asks the game's event control to create the event named by which at the current game time.
 */
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Setup;


namespace IndustryModel.Event
{
    public class FollowupEvent : TemporaryEffect
    {
        public string which;

        public FollowupEvent() 
        { 
            which = "undefined"; 
        }

        /// <summary>
        /// Returning false marks this effect as not bound to any region.
        /// </summary>
        public override bool RegionSpecific
        {
            get { return false; }
        }

        /// <summary>
        /// The override copies the shared fields through CopyTo and then which, so copies made by
        /// Instantiate or ApplyToCompany keep their follow-up target.
        /// </summary>
        public override TemporaryEffect Clone()
        {
            FollowupEvent ret = new FollowupEvent();
            CopyTo(ret);
            ret.which = which;
            return ret;
        }

        public override void OnRemove(Game g)
        {
            base.OnRemove(g);
            g.econt.CreateEvent(g.tc.CurrentTime, which);
        }

        public override bool IsVisible { get { return false; } }

        public static string ClassCaption()
        {
            return "Followup Event";
        }

        public override string ToString()
        {
            return string.Format("[FollowupEvent {0} expire {1}]", which, expiration);
        }
    }
}
