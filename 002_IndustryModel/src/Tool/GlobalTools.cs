/*
 * Static helpers shared across the model. Logging, the data directory and personal paths, and
 * achievements are forwarded to delegates the host installs, with silent or simple fallbacks when
 * none is set. It also owns the single lazily created random generator that chance rolls, random
 * names, Range draws and event selection use. It further holds fixed region and resource tables,
 * number and date formatting through Loca cultures, and a reader for XML values stored as float.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Runtime;
using MersenneTwister;

using IndustryModel.Data;
using IndustryModel.Event;

using IndustryModel.Unit;



namespace IndustryModel.Tool
{
    public static class GlobalTools
    {
        /// <summary>
        /// Hook shapes for the host: Log receives a message, GetValue returns a string, and
        /// GetParameterValue maps a parameter to a string.
        /// </summary>
        public delegate void Log(string what);
        public delegate string GetValue();
        public delegate string GetParameterValue(string param);

        /// <summary>
        /// If these are left null, the matching LogInfo, LogWarning or LogError call does nothing.
        /// </summary>
        public static Log logInfo;
        public static Log logWarning;
        public static Log logError;

        public static Log achieveSomething;

        public static GetValue GetDataDir;
        public static GetParameterValue GetPersonalPath;

        /// <summary>
        /// Upper bounds for the number appended to company_name_ and company_suffix_ keys; the
        /// number is drawn with Next(1, count + 1).
        /// </summary>
        public static int randomNameCount = 9;
        public static int randomSuffixCount = 9;


        static CraftyRandom randgen;
        /// <summary>
        /// The generator is created on first access and then reused, so every caller shares one
        /// random sequence.
        /// </summary>
        public static CraftyRandom RandGen {
            get {
                if (randgen == null) {
                    randgen = new CraftyRandom();
                }
                return randgen;
            }

        }


        /// <summary>
        /// These are the 15 region ids; GetRegionToField and GetRegionDefaults define entries for
        /// the same 15 keys.
        /// </summary>
        public static string[] worldregions = new string[]{
            "af_north", "af_west", "am_mid", "am_north", "am_south", "am_texas", "as_central",
            "as_china", "as_neareast", "as_polynesia", "as_siberia", "aus", "eur_east", "eur_russia", "eur_north",
        };



       
        
        
        
       
       

        public static Resource[] ProductionValue = new Resource[]{
            Resource.detonation, Resource.collection, Resource.transport,
            Resource.refinery, Resource.logistics, Resource.storage, Resource.maint, Resource.safety,
            Resource.opinionMarket, Resource.buyCost, Resource.constructionTime

        };

        /// <summary>
        /// The first four entries of ProductionValue, in the same order.
        /// </summary>
        public static Resource[] ProductionChain = new Resource[] {
                Resource.detonation, Resource.collection, Resource.transport, Resource.refinery
        };

        public static Resource[] Opinions = new Resource[]{
            Resource.opinionPub, Resource.opinionMarket, Resource.opinionGov
        };

        public static Resource[] SumByRegion = new Resource[] {
            Resource.logistics, Resource.storage
        };

        /// <summary>
        /// Builds a new dictionary on every call, so callers may change it without affecting
        /// others; each region maps to a list of field type names.
        /// </summary>
        public static Dictionary<string, string[]> GetRegionToField() {

            var dd = new Dictionary<string, string[]>(); 

            dd["am_north"] = new string[] { "cold", "coast", "forest_01","forest_02","mountains_01" };
            dd["am_texas"] = new string[] { "coast", "coast_02", "forest_01","forest_02","mountains_01", "desert_01","desert_02","steppe" };
            dd["am_mid"] = new string[] { "coast", "coast_02", "forest_01","forest_02","mountains_01" };
            dd["am_south"] = new string[] { "coast", "coast_02", "forest_01","forest_02","mountains_01", "desert_01","desert_02","steppe" };

            dd["eur_north"] = new string[] { "cold", "coast", "forest_01","forest_02","mountains_01"  };
            dd["eur_east"] = new string[] { "forest_01","forest_02","mountains_01"  };

            dd["af_north"] = new string[] {  "desert_01","desert_02","steppe" };
            dd["af_west"] = new string[] {  "desert_01","desert_02","steppe", "coast", "coast_02" };

            dd["eur_russia"] = new string[] { "cold", "forest_01", "forest_02", "mountains_01" };

            dd["as_central"] = new string[] { "cold", "forest_01","forest_02","mountains_01"  };
            dd["as_neareast"] = new string[] {  "desert_01","desert_02","steppe" };

            dd["as_siberia"] = new string[] { "cold", "forest_01","forest_02","mountains_01" };
            dd["as_china"] = new string[] { "coast", "forest_01","forest_02","mountains_01"  };

            dd["as_polynesia"] = new string[] { "coast", "coast_02", "forest_01","forest_02","mountains_01" };


            dd["aus"] = new string[] { "coast", "coast_02", "forest_01","forest_02","mountains_01","desert_01","desert_02","steppe" };

            return dd;
        }

        /// <summary>
        /// Holds four values per region, with the same keys as GetRegionToField, and is also
        /// rebuilt on every call.
        /// </summary>
        public static Dictionary<string, float[]> GetRegionDefaults() {
            var dd = new Dictionary<string, float[]>();
            dd["am_north"] = new float[] { 100, 75, 100, 125							 };
            dd["am_texas"] = new float[] {    75,  75,  75, 125 };
            dd["am_mid"] = new float[] { 100, 100, 100, 100 										 };
            dd["am_south"] = new float[] { 100, 100, 100, 100 										 };
            dd["eur_north"] = new float[] { 100, 100, 125, 125										 };
            dd["eur_east"] = new float[] { 100, 100, 100, 125											 };
            dd["af_north"] = new float[] { 75, 125, 125, 75											 };
            dd["af_west"] = new float[] { 75, 125, 125, 75									 };
            dd["eur_russia"] = new float[] { 100, 100, 100, 100								 };
            dd["as_central"] = new float[] { 100, 100, 75, 100								 };
            dd["as_neareast"] = new float[] { 100, 75, 75, 100							 };
            dd["as_siberia"] = new float[] { 125, 100, 125, 75							 };
            dd["as_china"] = new float[] { 100, 100, 100, 75										 };
            dd["as_polynesia"] = new float[] { 125, 100, 100, 100							 };
            dd["aus"] = new float[] { 100, 100, 125, 125 										 };
            return dd;
        }

        
        public static void LogInfo( string what ) {
            if (logInfo != null) {
                logInfo(what);
            }
        }

        public static void LogWarning( string what ) {
            if (logWarning != null) {
                logWarning(what);
            }
        }

        public static void LogError( string what ) {
            if (logError != null) {
                logError(what);
            }
        }

        /// <summary>
        /// Returns an empty string when no GetDataDir callback is installed.
        /// </summary>
        public static string DataDir
        {
            get { 
                if (GetDataDir != null) {
                    return GetDataDir();
                }
                return "";
            }
        }

        /// <summary>
        /// Without a callback this returns which plus a slash, so "saves" becomes "saves/".
        /// </summary>
        public static string PersonalPath(string which) {
            if (GetPersonalPath != null) {
                return GetPersonalPath(which);
            }
            return which + "/";
        }

        /// <summary>
        /// "Nadapt" picks the decimals by size: 3.456 uses N2 and gives 3.46, 42.7 uses N1, and 250
        /// uses N0. Any value below 10, negatives included, gets N2. Formatting uses Loca's
        /// culture, or the current culture when that is null.
        /// </summary>
        public static string nf( double val, string fmt = "N0") {

            if (fmt == "Nadapt") {
                if (val < 10) {
                    fmt = "N2";
                } else if (val < 100) {
                    fmt = "N1";
                } else {
                    fmt = "N0";
                }
            }

            var ci = Loca.GetCulture("");
            if (ci != null) {
                return val.ToString(fmt, ci);
            } else {
                return val.ToString(fmt);
            }


        }

        /// <summary>
        /// Loca's culture is passed even if it is null, in which case .NET formats with the current
        /// culture.
        /// </summary>
        public static string dtf(DateTime val, string fmt = "dd/MMM/yyyy") {
            return val.ToString(fmt, Loca.GetCulture(""));
        }

        /// <summary>
        /// perc is clamped to 0..1 first, so Lerp(1.5, 10, 20) gives 20 and Lerp(0.25, 10, 20)
        /// gives 12.5.
        /// </summary>
        public static float Lerp(float perc, float min, float max) {
            perc = Math.Max(0, Math.Min(1, perc));
            return min + (max - min) * perc;
        }

        /// <summary>
        /// Without an installed achieveSomething hook the unlock is only logged as a warning.
        /// </summary>
        public static void UnlockAchievement(string which) {
            if (achieveSomething != null) {
                achieveSomething(which);
            } else {
                LogWarning("GlobalTools: UnlockAchievement( " + which + " ) failed, GT.achieveSomething is unset!");
            }
        }

        public static Game cg;


        /// <summary>
        /// Succeeds when the generator's double is at most perc, so a higher perc makes success
        /// more likely; EventControl passes its eventChance here.
        /// </summary>
        public static bool RollChance(float perc) {
            return RandGen.NextDouble() <= perc;
        }

        /// <summary>
        /// Builds a company_name_ key with a random number and returns its Loca translation, or the
        /// raw key when localized is false.
        /// </summary>
        public static string GetRandomName(bool localized = true) {
            var cmpnam = "company_name_" + RandGen.Next(1, randomNameCount + 1);
            if (localized)
                return Loca.Get(cmpnam);
            return cmpnam;
        }

        public static  string GetRandomSuffix(bool localized = true) {
            var cmpnam = "company_suffix_" + RandGen.Next(1, randomSuffixCount + 1);
            if (localized)
                return Loca.Get(cmpnam);
            return cmpnam;
        }

        static XmlSerializer floatSer;

        /// <summary>
        /// Fits the FallbackConversion shape of SerializableStringDictionary for double values. It
        /// reads a value serialized as float and widens it, creating the float serializer once, on
        /// first use.
        /// </summary>
        public static double FallbackFloatReader(XmlReader reader) {
            if (floatSer == null)
                floatSer = new XmlSerializer(typeof(float));
            return (double)(float) floatSer.Deserialize(reader);
        }
    }
}
