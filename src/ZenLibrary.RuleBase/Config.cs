/*
 * A single shared settings object keeps the browse path and the MP3 tag path and saves them,
 * together with every rule's XML, to config.xml in a ZenLibrary folder under the user's
 * application data folder. Each path setter saves at once, and Rule.IsEnabled also calls
 * SaveConfig. Saving stays switched off until ReadConfig has run, whether or not the file exists.
 * Saves made while the file is being loaded therefore cannot truncate it mid-read. ReadConfig must
 * run before any save writes anything.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace ZenLibrary.RuleBase
{
    public class Config
    {
        private static Config instance = null;
        private string browsePath = String.Empty;
        private string mp3tagPath = String.Empty;
        /// <summary>
        /// Starts true so SaveConfig returns early; ReadConfig clears it in both of its exit paths.
        /// </summary>
        private bool suppressWrite = true;

        private Config()
        {
        }

        public static Config Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Config();
                }
                return instance;
            }
        }
        public string BrowsePath
        {
            get
            {
                return browsePath;
            }
            set
            {
                browsePath = value;
                SaveConfig();
            }
        }

        public string MP3TagPath
        {
            get
            {
                return mp3tagPath;
            }
            set
            {
                mp3tagPath = value;
                SaveConfig();
            }
        }
        public void SaveConfig()
        {
            if (suppressWrite)
            {
                return;
            }
            string dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenLibrary");
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            // FileMode.Create truncates an existing file, so each save rewrites the whole document
            // from current values.
            var configFile = new FileStream(dirPath + @"\config.xml", FileMode.Create);
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = true;
            var writer = XmlWriter.Create(configFile, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("Settings");
            writer.WriteStartElement("ApplicationSettings");
            writer.WriteAttributeString("BrowsePath", browsePath);
            writer.WriteAttributeString("MP3TagPath", mp3tagPath);
            writer.WriteEndElement();
            
            // Rules holds DirectoryRules, then FileRules, with one element per rule in list order.
            writer.WriteStartElement("Rules");
            writer.WriteStartElement("DirectoryRules");
            foreach(Rule rule in RuleSet.Instance.DirectoryRules)
            {
                rule.WriteXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("FileRules");
            foreach (Rule rule in RuleSet.Instance.FileRules)
            {
                rule.WriteXml(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
            configFile.Close();
        }

        public void ReadConfig()
        {
            string dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenLibrary");
            dirPath += @"\config.xml";
            if (!File.Exists(dirPath))
            {
                // With no file yet, saving is enabled at once and both paths keep their empty
                // defaults.
                suppressWrite = false;
                return;
            }
            var configFile = new FileStream(dirPath, FileMode.Open);
            try
            {
                var settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                var reader = XmlReader.Create(configFile, settings);

                while (reader.Read())
                {
                    // The switch sees every node; names it does not list are passed over.
                    switch (reader.Name)
                    {
                        case ("ApplicationSettings"):   //expected to be first
                            // A missing attribute yields null here; File.Exists(null) returns
                            // false, so only mp3tagPath is reset to empty.
                            browsePath = reader["BrowsePath"];
                            mp3tagPath = reader["MP3TagPath"];
                            if (!File.Exists(mp3tagPath))
                            {
                                mp3tagPath = String.Empty;
                            }
                            break;
                        case ("DirectoryRules"):
                            ReadRules(reader, RuleSet.Instance.DirectoryRules);
                            break;
                        case ("FileRules"):
                            ReadRules(reader, RuleSet.Instance.FileRules);
                            break;
                    }
                }  
                reader.Close();
            }
            catch
            {
            }
            finally
            {
                // Runs whether or not reading succeeded, so the next save rewrites the file.
                suppressWrite = false;
                configFile.Close();
            }
        }

        /// <summary>
        /// Leaves the reader on the container's end element, and the outer loop's Read moves on
        /// from there. Rules with no matching element keep their current state; a repeated element
        /// is applied again, so its last copy wins.
        /// </summary>
        private void ReadRules(XmlReader reader, List<Rule> rules)
        {
            // A container with no rules is written as one self-closing element, with no end
            // element to stop at.
            if (reader.IsEmptyElement)
            {
                return;
            }
            // Moves onto the first child, or onto the container's end element when it has no
            // children.
            reader.Read();  //get past open tag
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                bool foundRule = false;
                foreach(Rule rule in rules)
                {
                    // Matches the full type name that Rule.WriteXml writes, so a class X in
                    // namespace N matches the element N.X.
                    if (rule.GetType().ToString().CompareTo(reader.Name) == 0)
                    {
                        rule.ReadXml(reader);
                        // A rule element written by WriteXml has no content, so one Read steps
                        // past it.
                        reader.Read();
                        foundRule = true;
                        break;
                    }
                }
                if (!foundRule)
                {
                    // An unknown element is stepped over so the loop still reaches the end
                    // element.
                    reader.Read();
                }
            }
        }
    }
}
