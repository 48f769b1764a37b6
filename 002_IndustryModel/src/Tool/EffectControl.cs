/*
 * Tracks temporary effects per region: it turns a game event's effects into stored entries,
 * expires them over time, and answers lookups and combined production multipliers.
 * AddTemporaryEffect calls OnAdd and Update calls OnRemove, and both pass the Game set by
 * OnLoaded. OnLoaded must therefore run first, including after deserialization, because that
 * reference is not serialized. Entries stored under the region "global" match every region in the
 * lookups.
 */
using System;
using System.Collections.Generic;
using IndustryModel.Data;
using IndustryModel.Unit;
using IndustryModel.Event;
using System.Xml.Serialization;

namespace IndustryModel.Tool
{
    [Serializable]
    public class EffectControl
    {

        /// <summary>
        /// Pairs a region key, or "global", with one effect instance; the list keeps insertion
        /// order.
        /// </summary>
        public struct RegionTE
        {
            public string region;
            public TemporaryEffect te;
            public RegionTE(string r, TemporaryEffect t)
            {
                region = r;
                te = t;
            }
        }

        public List<RegionTE> tempGlobalEffect;

        [NonSerialized]
        Game g;

        public void OnLoaded(Game gameinst)
        {
            g = gameinst;
        }

        public EffectControl()
        {
            tempGlobalEffect = new List<RegionTE>();
        }

        public void AddTemporaryEffects(GameEvent ge)
        {

            // Holds the region keys the event's region-specific effects go to: only "global" for a
            // global event, otherwise the event's actual areas.
            List<string> rl = new List<string>();
            if (ge.be.affectedArea == BaseEvent.AreaType.global)
            {
                rl.Add("global");
            }
            else
            {
                rl.AddRange(ge.actualArea);
            }

            //Apply singular Effect
            foreach (var t in ge.actualEffect)
            {
                if (t is TemporaryEffect)
                {
                    if (NetworkTools.IsNetworkGame)
                    {
                        // On network clients FollowupEvent effects are skipped; the server and
                        // single-player games add them.
                        if (!NetworkTools.IsServer && t is FollowupEvent)
                        {
                            continue;
                        }
                    }
                    // Each event effect is cloned once. For a region-specific effect that single
                    // clone is stored under every region in rl, and OnAdd runs once per stored
                    // entry.
                    TemporaryEffect te = (t as TemporaryEffect).Clone();
                    GlobalTools.LogInfo("Adding Temporary Effect " + te + ", expiration " + te.expiration);
                    if (te.RegionSpecific)
                    {
                        foreach (var r in rl)
                        {
                            AddTemporaryEffect(r, te);
                        }
                    }
                    else
                    {
                        AddTemporaryEffect("global", te);
                    }
                }
            }

        }

        public void AddTemporaryEffect(string region, TemporaryEffect e)
        {
            tempGlobalEffect.Add(new RegionTE(region, e));
            e.OnAdd(g);
        }

        public void Update(DateTime dt)
        {
            int i = 0;
            // i advances only when nothing is removed, because RemoveAt shifts the next entry into
            // slot i.
            while (i < tempGlobalEffect.Count)
            {
                RegionTE rte = tempGlobalEffect[i];
                if (rte.te.IsExpired(dt))
                {
                    rte.te.OnRemove(g);
                    tempGlobalEffect.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Returns only ModifyProduction effects whose resource equals which.
        /// </summary>
        public TemporaryEffect[] GetTemporaryEffects(string region, Resource which)
        {
            var tmes = new List<TemporaryEffect>();
            foreach (var rte in tempGlobalEffect)
            {
                if (rte.region == region || rte.region == "global")
                {
                    if (rte.te is ModifyProduction)
                    {
                        if ((rte.te as ModifyProduction).which == which)
                        {
                            tmes.Add(rte.te);
                        }
                    }
                }
            }
            return tmes.ToArray();
        }

        public TemporaryEffect[] GetTemporaryEffects(string region)
        {
            var tmes = new List<TemporaryEffect>();
            foreach (var rte in tempGlobalEffect)
            {
                if (rte.region == region || rte.region == "global")
                {
                    tmes.Add(rte.te);
                }
            }
            return tmes.ToArray();
        }


        /// <summary>
        /// Effects stack additively: each matching effect adds its multiplier minus one. Effects of
        /// 1.2 and 0.9 give 0.2 + (-0.1) = 0.1, so the method returns 1.1; with no matching effects
        /// it returns 1.
        /// </summary>
        public float GetMultiplier(string region, Resource which)
        {
            float f = 0;
            foreach (var rte in tempGlobalEffect)
            {
                if (rte.region == region || rte.region == "global")
                {
                    f += rte.te.GetMultiplier(which) - 1;
                }
            }
            return f + 1;
        }

    }

}
