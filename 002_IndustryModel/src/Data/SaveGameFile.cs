/*
 * Reads only the summary of a save file: file time, in-game date, first company's name and account
 * balance, and game caption. An optional static LoadFile hook can supply the XML and file date; if
 * the hook is unset or returns false, the file is read from disk. With dateonly set, only the path
 * and file date are filled and no XML is parsed. Delete removes the file from its path or from the
 * personal save folder, then calls the optional DeleteFile hook.
 */
using System;
using System.IO;
using System.Xml;
using IndustryModel.Tool;

namespace IndustryModel.Data
{
    public class SaveGameFile
    {
        /// <summary>
        /// A return of true means the hook filled the file date, and also xd unless dateonly is
        /// set; false sends loading to the disk path.
        /// </summary>
        public delegate bool CustomLoadFile(string path, bool dateonly, out XmlDocument xd, out DateTime filedate);
        public static CustomLoadFile LoadFile = null;
        public delegate void CustomDeleteFile(string path);
        public static CustomDeleteFile DeleteFile = null;

        public string FilePath { get; set; }
        public DateTime FileDate { get; set; }
        public DateTime IngameDate { get; set; }
        public string GameCaption { get; set; }

        public string CompanyName { get; set; }
        public float CompanyWealth { get; set; }

        public SaveGameFile(string path, bool dateonly = false)
        {
            LoadSavegameData(path, dateonly);
        }

        public void LoadSavegameData(string path, bool dateonly)
        {
            XmlDocument xd = null;
            bool customload = false;
            if (LoadFile != null)
            {
                DateTime custom_filedate;
                if (!LoadFile(path, dateonly, out xd, out custom_filedate))
                    customload = true;
                else
                {
                    FilePath = path;
                    FileDate = custom_filedate;
                }
            }

            if (customload || LoadFile == null)
            {
                // Throws FileNotFoundException for a missing file, even when dateonly is set.
                if (!File.Exists(path))
                    throw new FileNotFoundException("File " + path + " doesn't exist");
                FilePath = path;
                FileDate = File.GetLastWriteTime(path);

                if (!dateonly)
                {
                    // load the filedata into memory
                    xd = new XmlDocument();
                    // With no resolver, the document does not fetch external resources such as
                    // DTDs while loading.
                    xd.XmlResolver = null;
                    try
                    {
                        xd.Load(path);
                    }
                    catch (Exception ex)
                    {
                        // Any parse failure is rethrown as FileLoadException that carries only the
                        // inner message.
                        throw new FileLoadException("Error parsing xml of path " + path + ": " + ex.Message);
                    }
                }
            }

            if (!dateonly)
            {
                LoadXML(xd);
                // With no caption in the file, "save01.xml" gives the caption "save01".
                if (string.IsNullOrEmpty(GameCaption))
                    GameCaption = Path.GetFileNameWithoutExtension(path);
            }
        }


        /// <summary>
        /// The company and time paths are relative to the root, while the caption path is absolute
        /// under /Game. A missing name or AccountBalance child ends in a FileLoadException through
        /// the catch block.
        /// </summary>
        protected void LoadXML(XmlDocument xd)
        {

            XmlElement root = xd.DocumentElement;

            XmlNode xn_player = root.SelectSingleNode("companies/Company");
            XmlNode xn_day = root.SelectSingleNode("tc/CurrentTime");
            XmlNode xn_game = root.SelectSingleNode("/Game/caption");

            if (xn_day == null || xn_player == null)
                throw new FileLoadException("Missing Entries in XML file");
            try
            {
                // DateTime.Parse and float.TryParse use the current culture.
                IngameDate = DateTime.Parse(xn_day.InnerText);
                CompanyName = xn_player.SelectSingleNode("name").InnerText;
                float vala = 0;
                // An unparseable balance becomes 0 instead of failing the load.
                if (float.TryParse(xn_player.SelectSingleNode("AccountBalance").InnerText, out vala))
                    CompanyWealth = vala;
                else
                    CompanyWealth = 0;
                if (xn_game != null)
                    GameCaption = xn_game.InnerText;
                else
                    GameCaption = "";
            }
            catch (Exception ex)
            {
                throw new FileLoadException("Parsing data went wrong: " + ex.Message);
            }
        }

        /// <summary>
        /// Tries FilePath first, then the same file name in the personal save folder, and only
        /// warns when both are absent. The DeleteFile hook always gets the original FilePath.
        /// </summary>
        public void Delete()
        {
            if (File.Exists(FilePath))
                File.Delete(FilePath);
            else
            {
                string path = Path.GetFileName(FilePath);
                string npath = GlobalTools.GetPersonalPath("save") + path;
                if (File.Exists(npath))
                {
                    File.Delete(npath);
                }
                else
                {
                    GlobalTools.LogWarning("File " + FilePath + " AND " + npath + " doesn't exist");
                }
            }
            if (DeleteFile != null)
                DeleteFile(FilePath);
        }


    }
}
