/*
 * Provides the base for rules that test a directory or a file. Each rule raises PropertyChanged
 * and saves the config when IsEnabled changes. WriteXml and ReadXml round-trip one element named
 * after the rule's full type name, with IsEnabled and subclass attributes.
 */
using System.IO;
using System.Xml;
using System.ComponentModel;

namespace ZenLibrary.RuleBase
{
    public enum TestType
    {
        DirectoryScan = 0,
        FileScan = 1,
        BothFileAndDirTest = 2
    }

    public abstract class Rule : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Rules with no saved element keep this true default.
        /// </summary>
        private bool isEnabled = true;
        #endregion
        #region Properties
        public abstract string Name { get; }
        public abstract TestType TestType { get; }
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("IsEnabled"));
                }
                // Saves the whole config on each change, which is a no-op while ReadConfig is
                // loading.
                Config.Instance.SaveConfig();
            }
        }
        #endregion

        #region Public Methods
        public abstract RuleTestResult RunTest(DirectoryInfo directoryInfo, FileInfo fileInfo);

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(this.GetType().ToString());
            // bool.ToString writes True or False, which bool.Parse reads back.
            writer.WriteAttributeString("IsEnabled", isEnabled.ToString());
            WriteCustomConfigAttributes(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Override in subclass to write custom configuration values
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void WriteCustomConfigAttributes(XmlWriter writer)
        {
        }

        public void ReadXml(XmlReader reader)
        {
            if (reader.HasAttributes)
            {
                // If the element has other attributes but no IsEnabled, bool.Parse gets null and
                // throws, which ends ReadConfig.
                IsEnabled = bool.Parse(reader["IsEnabled"]);
            }
            ReadCustomConfigAttributes(reader);
            // Returns from any attribute a subclass moved onto to the element, so the caller's
            // next Read passes it.
            reader.MoveToElement();
        }

        /// <summary>
        /// Override in subclass to read custom configuration values.
        /// NOTE: Do NOT call reader.Read() in this function
        /// </summary>
        /// <param name="reader"></param>
        protected virtual void ReadCustomConfigAttributes(XmlReader reader)
        {
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
