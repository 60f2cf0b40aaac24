/*
 * Reads and writes a version string and an array of DataLoggerInfo entries as XML, using
 * XmlSerializer on the whole object. Save writes this instance to a path and replaces any existing
 * file. Load reads a file into a temporary instance and then copies both properties onto this one,
 * so references already held to this store stay valid.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using TELTAVIO.Devices;

namespace TELTAVIO.Gui
{
    [XmlRoot("DataLoggerStore")]
    [Serializable]
    public class DataLoggerStore
    {
        public DataLoggerStore()
        {
            this.Version = "1.0";

            // Starts empty rather than null, so a store that has never been loaded still
            // serializes and enumerates without a null check.
            this.DataLoggers = new DataLoggerInfo[0];
        }

        #region Public Properties
        [XmlElement("Version")]
        public string Version
        {
            get;
            set;
        }

        [XmlElement("DataLoggers")]
        public DataLoggerInfo[] DataLoggers
        {
            get;
            set;
        }
        #endregion

        #region Public Methods
        public void Save(string path)
        {
            XmlSerializer x = new XmlSerializer(typeof(DataLoggerStore));

            TextWriter writer = new StreamWriter(path);

            x.Serialize(writer, this);

            writer.Close();
        }

        public void Load(string path)
        {
            // A missing file is not treated as an error: the store keeps its current values, for
            // example the constructor's "1.0" and no loggers.
            if (File.Exists(path))
            {
                DataLoggerStore settings;

                XmlSerializer x = new XmlSerializer(typeof(DataLoggerStore));

                TextReader reader = new StreamReader(path);

                settings = (DataLoggerStore)x.Deserialize(reader);

                reader.Close();

                this.Version = settings.Version;
                // The deserialized array itself is taken over; its elements are not copied one by
                // one.
                this.DataLoggers = settings.DataLoggers;                
            }
        }
        #endregion
    }
}
