using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using IndustryModel.Tool;

namespace IndustryModel
{
    /// <summary>
    /// Localization
    /// </summary>
    public class Loca
    {
        public static string lang = "de"; //dies Programms Sprache
        /// <summary>
        /// just a prefix for the xml node name
        /// </summary>
        public static string dataNodeName = "texts";
        /// <summary>
        /// does a Loca.Get warn if the key is not found in Language-Dictionary?
        /// </summary>
        public static bool ReportKeyNotFound = false;
        public static bool ReportInfo = false;
        /// <summary>
        /// Loca Ressources by Language. First try on accessing a language loads all files that contain ??.xml as
        /// "??" is normally pseudolanguage for "default"
        /// </summary>
        public static Dictionary<string, Dictionary<string, Entry>> languageRepo;
        private static Dictionary<string, CultureInfo> ciRepo;

        /// <summary>
        /// check if loaded language Data is available
        /// </summary>
        public static bool Ready
        {
            get { return (null != languageRepo && languageRepo.Count > 0); }
        }

        public static string GetDefaultPath(string language)
        {
            return string.Format("{0}{2}{1}.xml", GlobalTools.DataDir, language, Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Initialize empty repo, load a couple of loca data files
        /// </summary>
        public static void InitRepo()
        {
            languageRepo = new Dictionary<string, Dictionary<string, Entry>>(2);
            ciRepo = new Dictionary<string, CultureInfo>(2);
            var defaultLocaPath = GetDefaultPath("??");
            var DataDir = Path.GetDirectoryName(defaultLocaPath); // assume that the Loca xml directory is the standard data directory
            var matchingfiles = Directory.GetFiles(DataDir, "??.xml");

            GlobalTools.LogInfo("Looking for translation files " + defaultLocaPath + " (dir " + DataDir + "), found " + matchingfiles.Length + " matches");

            // load a couple of basic language files
            foreach (var file in matchingfiles)
            {
                var langid = Path.GetFileNameWithoutExtension(file);
                languageRepo.Add(langid, new Dictionary<string, Entry>());
            }
        }

        /// <summary>
        /// userlang not loaded => loads a CultureInfo matching the given lang
        /// both returns dotnet CultureInfo and a matching separator within the CultureInfo
        /// </summary>
        /// <param name="whichlang"></param>
        /// <returns></returns>
        public static CultureInfo GetCulture(string whichlang = "")
        {
            if (whichlang == "")
                whichlang = lang;
            // Before InitRepo has run, the invariant culture is returned and nothing is cached.
            if (null == ciRepo)
                return CultureInfo.InvariantCulture;
            if (!ciRepo.ContainsKey(whichlang))
            {
                ciRepo[whichlang] = CultureInfo.CreateSpecificCulture(whichlang );
                Dictionary<string, Entry> D;
                languageRepo.TryGetValue(whichlang, out D);
                if (null != D && D.ContainsKey("datesep"))
                    ciRepo[whichlang].DateTimeFormat.DateSeparator = D["datesep"].text;
                else
                    GlobalTools.LogWarning("GetCulture: " + whichlang + ".datesep unknown");
                if (null != D && D.ContainsKey("timesep"))
                    ciRepo[whichlang].DateTimeFormat.TimeSeparator = D["timesep"].text;
                else
                    GlobalTools.LogWarning("GetCulture: " + whichlang + ".timesep unknown");
            }
            return ciRepo[whichlang];
        }

        /// <summary>
        /// load Loca xml file, default location into a game language
        /// </summary>
        /// <param name="loadlang"></param>
        /// <param name="fn"></param>
        public static void LoadDataFile(string loadlang = "", string fn = "")
        {
            if (loadlang == "")
                loadlang = lang;
            if (fn == "")
                fn = GetDefaultPath(loadlang);
            if (ReportInfo)
                GlobalTools.LogInfo("Trying to Load Language Data File for lang " + loadlang + ": " + fn);
            try 
			{
				var Server_Setup = new XmlDocument();
				// A null resolver stops external entities and DTDs from being fetched while the
				// file is parsed.
				Server_Setup.XmlResolver = null;
				Server_Setup.Load(fn);
                LoadDataNode(Server_Setup.DocumentElement, loadlang);
                if (ReportInfo)
                    GlobalTools.LogInfo("Loaded Language Data, " + languageRepo[loadlang].Count + " entries");
			} catch(Exception ex) {
				GlobalTools.LogError("Error Loading Loca File " + fn + ": " + ex.Message);
			}
        }

        /// <summary>
        /// The document's "language" attribute, when present and non-empty, overrides loadlang. The
        /// parsed dictionary then replaces any existing entries for that language as a whole.
        /// </summary>
        public static void LoadDataNode(XmlNode datax, string loadlang = "")
        {
            var Xtext = datax.SelectNodes("alltexts/text");
            var Key = "";
            var D = new Dictionary<string, Entry>(Xtext.Count);
            var xlang = datax.Attributes.GetNamedItem("language");
            if (null != xlang && !string.IsNullOrEmpty(xlang.InnerText))
                loadlang = xlang.InnerText;
            foreach (XmlNode x in Xtext)
            {
                var ow = new Entry(x);
                Key = ow.id;
                try
                {
                    // A duplicate key throws on Add. It is logged and skipped, so the first
                    // occurrence of that key wins.
                    D.Add(ow.id, ow);
                }
                catch (Exception ex)
                {
                    GlobalTools.LogError("Failed adding Localization key " + Key + ", " + ex.Message);
                }
            }
            if (ReportInfo)
                GlobalTools.LogInfo("Loaded " + D.Count + " Loca Entries for language " + loadlang);

            languageRepo[loadlang] = D; // globally accessible 
        }

        /// <summary>
        /// returns a languageDictionary for a given xml file
        /// </summary>
        /// <param name="fn"></param>
        /// <returns></returns>
        public static Dictionary<string, Entry> loadLoca(string fn)
        {
            var D = new Dictionary<string, Entry>(9200);
            // loca Data
            if (fn == "") fn = GlobalTools.DataDir + Path.DirectorySeparatorChar + lang + ".xml";
            var Server_Setup = new XmlDocument();
            Server_Setup.XmlResolver = null;
            try 
			{
				Server_Setup.Load(fn);
                foreach (XmlNode x in Server_Setup.DocumentElement.SelectNodes("alltexts/text"))
                {
                    var ow = new Entry(x);
                    var Key = ow.id;
                    try
                    {
                        D.Add(ow.id, ow);
                    }
                    catch (Exception ex)
                    {
                        GlobalTools.LogError("Failed adding Localization key " + Key + ", " + ex.Message);
                    }
                }
			} catch(Exception ex) {
				GlobalTools.LogError("Error Loading Loca File " + fn + ": " + ex.Message);
			}

            return D;
        }
        
        public static void SaveLocaMain(string uselang = "", string primarylang = "")
        {
            if (uselang == "")
                uselang = lang;

            SaveLoca(GlobalTools.DataDir + Path.DirectorySeparatorChar + uselang + ".xml", uselang, primarylang);
        }

        /// <summary>
        /// stores a given xml loca file for writing out
        /// </summary>
        /// <param name="filename"></param>
        public static void SaveLoca(string filename, string uselang = "", string primarylang = "")
        {
            if (uselang == "")
                uselang = lang;

            var xw = new XmlTextWriter(filename, Encoding.UTF8);
            xw.Formatting = Formatting.Indented;
            xw.Indentation = 1;
            xw.IndentChar = '\t';
            try
            {
                xw.WriteStartDocument(true);
                SaveLoca(xw, uselang, true, primarylang);
                xw.WriteEndDocument();
            }
            finally
            {
                xw.Close();
            }
        }
        
        /// <summary>
        /// Writes one "text" node per key of "de", with a child element for each other language
        /// that has the same key. Keys missing from "de" are never written, and "de" must already
        /// be loaded.
        /// </summary>
        public static void SaveLocaAll(string filename)
        {
            var xw = new XmlTextWriter(filename, Encoding.UTF8);
            xw.Formatting = Formatting.Indented;
            xw.Indentation = 1;
            xw.IndentChar = '\t';
            try
            {
                xw.WriteStartDocument(true);
                // write root, header
                xw.WriteStartElement(dataNodeName);
                xw.WriteStartElement("alltexts");
                // step through default language
                var primarylang = "de";
                foreach (var kvp in languageRepo[primarylang])
                {
                    kvp.Value.SaveKeyBegin(xw, primarylang);
                    foreach (var otherlang in languageRepo.Keys)
                    {
                        if (otherlang == primarylang)
                            continue;
                        Entry e;
                        if (languageRepo[otherlang].TryGetValue(kvp.Key, out e)) // if exists save localized language
                            e.SaveLangkey(xw, otherlang);
                    }
                    kvp.Value.SaveKeyEnd(xw, primarylang);
                }
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndDocument();
            }
            finally
            {
                xw.Close();
            }
        }

        /// <summary>
        /// writes all entries out
        /// </summary>
        /// <param name="wr"></param>
        /// <param name="uselang">which language to write from repository</param>
        /// <param name="excelmode">automatically fills lines with missing language entry with keys</param>
        /// <param name="primarylang">generate entries from that source</param>
        public static void SaveLoca(XmlTextWriter wr, string uselang, bool excelmode = false, string primarylang = "")
        {
            var loca = languageRepo[uselang];
            var keys = new List<string>();
            if (!string.IsNullOrEmpty(primarylang))
                keys.AddRange(languageRepo[primarylang].Keys);

            wr.WriteStartElement(dataNodeName);
            // Excel mode declares the xsi namespace so empty texts can be written as xsi:nil. The
            // language attribute is written only when excel mode is off.
            if (excelmode)
                wr.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            else
                wr.WriteAttributeString("language", uselang);
            wr.WriteStartElement("alltexts");
            if (keys.Count == 0)
                foreach (var kvp in loca)
                    kvp.Value.Save(wr, excelmode);
            else // if a primary language was set export in this order
            {
                // This one Entry object is reused for every missing key. Only its id is changed
                // before each write.
                var unchangedEntry = new Entry("none", "", "", "");
                foreach (var key in keys)
                    if (loca.ContainsKey(key))
                        loca[key].Save(wr, excelmode);
                    else
                    {
                        unchangedEntry.id = key;
                        unchangedEntry.Save(wr, excelmode);
                    }
                // those which are not in primary lang yet (new in language)
                foreach (var key in loca.Keys)
                    if (!keys.Contains(key))
                        loca[key].Save(wr, excelmode);
            }
            wr.WriteEndElement();
            wr.WriteEndElement();
        }

        /// <summary>
        /// returns translated text by key (from current language) enriched by additional input
        /// </summary>
        public static string Get(string input, params string[] p)
        {
            if (null == languageRepo)
            {
                GlobalTools.LogError("LanguageRepo not initialized, returning key " + input + ", lang " + lang);
                return input;
            }
            if (String.IsNullOrEmpty(input))
            {
                GlobalTools.LogError("Cannot Loca.Get empty string");
                return "";
            }
            string o;
            if (languageRepo.ContainsKey(lang) && languageRepo[lang].ContainsKey(input))
            {
                if (null != p && p.Length > 0)
                {
                    try
                    {
                        // If the stored text has a placeholder index with no matching argument,
                        // String.Format throws. The raw text is then returned unformatted instead.
                        o = String.Format(languageRepo[lang][input].text, p);
                    }
                    catch (FormatException ex)
                    {
                        GlobalTools.LogError("Failed to format string " + languageRepo[lang][input].text + " with " + String.Join(",", p) + ": " + ex.Message);
                        o = languageRepo[lang][input].text; // fallback
                    }
                }
                else return languageRepo[lang][input].text;   // quick return test
            }
            else if (languageRepo.ContainsKey("ref") && languageRepo["ref"].ContainsKey(input))      // fallback: reference fallback
            {
                if (null != p && p.Length > 0)
                    return String.Format(languageRepo["ref"][input].text, p);
                else return languageRepo["ref"][input].text;
            }
            else
            {
                float f;
                // Keys that contain a space or parse as a number are treated as data rather than
                // keys. They come back as they are and are never reported as missing.
                if (input.Contains(" ") || float.TryParse(input, out f))
                    return input; // ignore translation of clearly real data text
                if (ReportKeyNotFound)
                    GlobalTools.LogWarning("Loca: Key " + input + " not found in Loca, neither in " + lang + " nor in ref");
                return input;
            }
            return o;
        }

        /// <summary>
        /// set value for a key
        /// </summary>
        /// <param name="input"></param>
        /// <param name="text"></param>
        /// <param name="vokey"></param>
        public static void Set(string input, string text, string vokey = "")
        {
            if (null == languageRepo)
                return;
            var D = languageRepo[lang];
            GlobalTools.LogInfo("Setting Loca [" + lang + "] " + input + " to " + text);
            if (D.ContainsKey(input))
            {
                D[input].text = text;
                D[input].vokey = vokey;
            }
            else
                D.Add(input, new Entry(input, text, vokey));
        }

        /// <summary>
        /// delete a key from all languages except reference, e.g. unused constants
        /// </summary>
        /// <param name="key"></param>
        public static void Delete(string key)
        {
            if (null == languageRepo)
                return;
            foreach(var kvp in languageRepo)
                if (kvp.Key != "ref" && kvp.Value.ContainsKey(key))
                    kvp.Value.Remove(key);
        }

        /// <summary>
        /// check for availability of a localisation key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool Contains(string key)
        {
            if (null == languageRepo)
                return false;
            // Throws if the current language has no dictionary, even after InitRepo has run.
            return languageRepo[lang].ContainsKey(key);
        }

        /// <summary>
        /// returns a matching key for a given value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string KeyOf(string val, string prefix = "")
        {
            if (null == languageRepo)
                return "";
            var D = languageRepo[lang];
            foreach (var k in D.Keys)
                if (String.Compare(D[k].text, val, StringComparison.OrdinalIgnoreCase) == 0)
                    if (prefix == "" || k.StartsWith(prefix, StringComparison.Ordinal))
                        return k;
            return "";
        }

        /// <summary>
        /// returns a provided timespan
        /// </summary>
        /// <param name="TotalDays"></param>
        /// <returns></returns>
        public static string GetTimespan(double TotalDays, bool useMonthWeek = true, bool useHours = true)
        {
            // Picks the coarsest unit that fits. For example, 90 days gives ceil(89 / 30.4375) = 3
            // months, 10 days gives ceil(10 / 7) = 2 weeks, and 0.05 days gives ceil(1.2) = 2
            // hours.
            if (useMonthWeek)
            {
                // One day is subtracted before dividing, so 62 days gives ceil(61 / 30.4375) = 3
                // months rather than pushing a near-exact span into the next month.
                if (TotalDays > 61) // two months
                    return Loca.Get("display_timemonths", GlobalTools.nf((int)Math.Ceiling((TotalDays - 1) / (365.25 / 12)), "N0"));
                else if (TotalDays >= 8) // more than a week
                    return Loca.Get("display_timeweeks", GlobalTools.nf((int)Math.Ceiling(TotalDays / 7), "N0"));
                else if (TotalDays >= 7) // one week
                    return Loca.Get("display_timeoneweek");
            }
            // fallback
            if (TotalDays >= 2)
                return Loca.Get("display_timedays", GlobalTools.nf((int)Math.Ceiling(TotalDays), "N0"));
            else if (TotalDays >= 1 || !useHours)    // one day
                return Loca.Get("display_timeoneday");
            else if (TotalDays * 24 >= 2)
                return Loca.Get("display_timehours", GlobalTools.nf((int)Math.Ceiling(TotalDays * 24), "N0"));
            else
                return Loca.Get("display_timeonehour");
        }

        public static string GetTimespan(TimeSpan diff, bool useMonthWeek = true, bool useHours = true)
        {
            return GetTimespan(diff.TotalDays, useMonthWeek, useHours);
        }

        /// <summary>
        /// basic information about a Loca string, key and text with optional translator comments
        /// </summary>
        public class Entry
        {
            public string id;
            public string text;
            public string vokey;
            public string comment = "";
            public Entry(XmlNode x)
            {
                id = XmlTools.tryGetAttribute(x.Attributes["key"], "nokey");
                text = x.InnerText;
                vokey = XmlTools.tryGetAttribute(x.Attributes["vokey"], "");
                comment = XmlTools.tryGetAttribute(x.Attributes["comment"], "");
            }

            public Entry(string _id, string _text, string _vokey = "", string _comment = "")
            {
                id = _id;
                text = _text;
                vokey = _vokey;
                comment = _comment;
            }

            /// <summary>
            /// When copyComment is false, the comment keeps its "" default.
            /// </summary>
            public Entry(Entry e, bool copyComment = false)
            {
                id = e.id;
                text = e.text;
                vokey = e.vokey;
                if (copyComment)
                    comment = e.comment;
            }

            /// <summary>
            /// stores localized key in xml file that can be exported as csv to Excel and re-imported into game
            /// should be compatible with older versions where there might be only id,vokey,de/en
            /// </summary>
            /// <param name="wr"></param>
            public void Save(XmlTextWriter wr, bool excelmode = false)
            {
                wr.WriteStartElement("text");
                wr.WriteAttributeString("key", id);
                if (vokey != "")
                    wr.WriteAttributeString("vokey", vokey);
                if (comment != "")
                    wr.WriteAttributeString("comment", comment);
                // A single & evaluates both sides; with bool operands the result is the same as
                // &&.
                if (string.IsNullOrEmpty(text) & excelmode)
                    wr.WriteAttributeString("xsi:nil", "true");
                wr.WriteValue(text);
                wr.WriteEndElement();
            }

            public void SaveKeyBegin(XmlTextWriter wr, string langid)
            {
                wr.WriteStartElement("text");
                wr.WriteAttributeString("key", id);
                wr.WriteElementString(langid, text);
            }

            public void SaveLangkey(XmlTextWriter wr, string langid)
            {
                wr.WriteElementString(langid, text);
            }

            /// <summary>
            /// Comment and vokey are written as child elements here, whereas Save writes them as
            /// attributes.
            /// </summary>
            public void SaveKeyEnd(XmlTextWriter wr, string langid)
            {
                if (comment != "")
                    wr.WriteElementString("comment", comment);
                if (vokey != "")
                    wr.WriteElementString("vokey", vokey);
                wr.WriteEndElement();
            }
        }
    }
}
