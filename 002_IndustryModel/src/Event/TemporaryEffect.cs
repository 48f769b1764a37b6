/*
 * Base for effects that last until an expiration date, with no-op hooks for being added and
 * removed and neutral per-resource defaults: a multiplier of 1 and a flat bonus of 0. Instantiate
 * goes through the virtual Clone, which subclasses override to copy their own fields after CopyTo.
 * CopyTo fills the expiration, a fresh duration range and the duration type. For network transfer,
 * the expiration travels as ticks in ival.
 */
using System;
using System.Xml.Serialization;
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Setup;

namespace IndustryModel.Event
{
    /// <summary>
    /// Temporary effects are expiring after x days
    /// </summary>
    public class TemporaryEffect : AbstractEffect
    {
        /// <summary>
        /// The date at wich this effect gets cancelled.
        /// </summary>
        public DateTime expiration;
        /// <summary>
        /// Durationrange of this temporary event.
        /// </summary>
        public Range ownDuration;
        /// <summary>
        /// Durationtype of this event (days/weeks/months)
        /// </summary>
        public BaseEvent.DurationType dType;

        public TemporaryEffect()
        {
            ownDuration = new Range();
            // GameEvent.InitializeEffects treats unused as a signal to take the event's end date
            // instead of ownDuration.
            dType = BaseEvent.DurationType.unused;
        }
        /// <summary>
        /// The expiration is sent as DateTime ticks and rebuilt from them in NetDeserialize, so the
        /// two methods must stay in step.
        /// </summary>
        public override AbstractEffect.InternalNetEffect NetSerialize()
        {
            AbstractEffect.InternalNetEffect ret = base.NetSerialize();
            ret.ival = expiration.Ticks;
            return ret;
        }
        public override void NetDeserialize(AbstractEffect.InternalNetEffect ne)
        {
            base.NetDeserialize(ne);
            expiration = new DateTime(ne.ival);
        }
        public virtual bool RegionSpecific
        {
            get { return true; }
        }




        /// <summary>
        /// The comparison is strict, so an effect whose expiration equals dt is not yet expired.
        /// </summary>
        public virtual bool IsExpired(DateTime dt)
        {
            return expiration < dt;
        }

        public virtual TemporaryEffect Clone()
        {
            TemporaryEffect ret = new TemporaryEffect();
            CopyTo(ret);
            return ret;
        }

        public override AbstractEffect Instantiate()
        {
            return Clone();
        }

        /// <summary>
        /// A new Range is built so the copy never shares its duration object with the source, which
        /// requires ownDuration to be non-null.
        /// </summary>
        public override void CopyTo(AbstractEffect tgt)
        {
            base.CopyTo(tgt);
            if (tgt is TemporaryEffect)
            {
                (tgt as TemporaryEffect).expiration = expiration;
                (tgt as TemporaryEffect).ownDuration = new Range(ownDuration.min, ownDuration.max, ownDuration.step);
                (tgt as TemporaryEffect).dType = dType;
            }
        }

        public virtual void OnRemove(Game g)
        {
        }
        public virtual void OnAdd(Game g)
        {
        }

        public virtual float GetMultiplier(Resource which)
        {
            return 1f;
        }

        public virtual float GetFlatBonus(Resource which)
        {
            return 0f;
        }
    }
}
