/*
 * Describes the header at the start of a table and reads and writes it in a fixed order. The order
 * is: a begin tag, four version bytes, the record count, the table size, the next write position,
 * the next primary key and an end tag. The tags go through DataConverter as fixed-width text. The
 * tag and version properties check exact lengths on assignment, and Read assigns through them. As
 * a result, a header whose decoded tags have the wrong length makes Read throw instead of yielding
 * a half-checked object.
 */
using System;
using System.IO;

namespace TELTAVIO.Data.V2.Core
{

    /// <summary>
    /// Repräsentiert die Struktur des Header-Anteils der Tabellen
    /// </summary>
    public class TableHeader
    {
        #region Constructor

        public TableHeader()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Formatstring Beginn (8 Zeichen)
        /// </summary>
        public string FormatTagBegin
        {
            get
            {
                return pFormatTagBegin;
            }
            set
            {
                // Accepts only strings of exactly FormatTagBegin_Length, which is 12 characters,
                // and throws ArgumentOutOfRangeException otherwise.
                if (value.Length != FormatTagBegin_Length)
                {
                    throw new ArgumentOutOfRangeException("FormatTagBegin", value, "Der String muß aus " + FormatTagBegin_Length.ToString() + "-Zeichen bestehen.");
                }
                pFormatTagBegin = value;
            }
        }

        /// <summary>
        /// Formatstring Ende (4 Zeichen)
        /// </summary>
        public string FormatTagEnd
        {
            get
            {
                return pFormatTagEnd;
            }
            set
            {
                if (value.Length != FormatTagEnd_Length)
                {
                    throw new ArgumentOutOfRangeException("FormatTagEnd", value, "Der String muß aus " + FormatTagEnd_Length.ToString() + "-Zeichen bestehen.");
                }
                pFormatTagEnd = value;
            }
        }

        /// <summary>
        /// Versionsnummer der Dateneinheit
        /// </summary>
        public byte[] Version 
        {
            get
            {
                return pVersion;
            }
            set 
            {
                // Only arrays of Version_Length, which is 4 elements, are accepted. The array
                // itself is stored, not a copy.
                if (value.Length != Version_Length)
                {
                    throw new ArgumentOutOfRangeException("Version", value, "Das Byte-Array muß aus " + Version_Length.ToString() + "-Elementen bestehen.");
                }
                pVersion = value;
            }
        }
        #endregion

        #region Static Values, Properties, Methods

        /// <summary>
        /// Each new header starts from this version's bytes through the pVersion initializer.
        /// </summary>
        public static readonly TableVersion DefaultVersion = new TableVersion(1, 2, 0, 0);

        /// <summary>
        /// Länge des Format-Tags zur Beschreibung der Länge dieser Informationseinheit
        /// </summary>
        public const int FormatTagBegin_Length = 12;

        public const int FormatTagEnd_Length = 4;

        public const int Version_Length = 4;

        /// <summary>
        /// Byte size of the header as written by Write: 12 + 4 + 4 + 8 + 8 + 4 + 4 = 44.
        /// </summary>
        public static int Length
        {
            get
            {
                int length = 0;
                length += FormatTagBegin_Length;        //FormatTagBegin
                length += 4;                            //Version
                length += 4;                            //Count
                length += 8;                            //Size
                length += sizeof(long);                 //WritePosition
                length += sizeof(uint);                 //NextPrimaryKey
                length += 4;                            //FormatTagEnd
                return length;
            }
        }
        #endregion


        #region Public Values
        public uint Count;              // Anzahl der gespeicherten Datensätze ohne markierte
        public long Size;               // Größe des Anteils (Table)
        public long WritePosition;      // Die letzte Position an die ein neuer Datensatz geschrieben werden kann
        public uint NextPrimaryKey;     // Die ID, welche der nächste anzulegende Datensatz erhalten muß.
        #endregion

        #region Private Values, Properties

        /// <summary>
        /// These initial values go to the backing fields directly, so the setters' length checks
        /// apply only to later assignments.
        /// </summary>
        private string pFormatTagBegin = "########";
        private string pFormatTagEnd = "####";
        private byte[] pVersion = DefaultVersion.ToBytes();
        #endregion

        #region Public Methods
        public void Write(BinaryWriter s)
        {
            // The begin tag is written at a width of 12 bytes, then the raw version bytes. Any
            // change of order here must be mirrored in Read and Length.
            byte[] buffer = DataConverter.FixedStringToByteArray(FormatTagBegin, TableHeader.FormatTagBegin_Length);
            s.BaseStream.Write(buffer, 0, buffer.Length);
            s.BaseStream.Write(Version, 0, Version.Length);
            // BinaryWriter stores these little-endian: 4 bytes each for Count and NextPrimaryKey,
            // and 8 bytes each for Size and WritePosition.
            s.Write(Count);
            s.Write(Size);
            s.Write(WritePosition);
            s.Write(NextPrimaryKey);
            buffer = DataConverter.FixedStringToByteArray(FormatTagEnd, TableHeader.FormatTagEnd_Length);
            s.BaseStream.Write(buffer, 0, buffer.Length);

        }

        public void Read(BinaryReader s)
        {
            byte[] buffer = new byte[TableHeader.FormatTagBegin_Length];
            s.BaseStream.Read(buffer, 0, buffer.Length);
            // Assigned through the property, so a decoded tag whose length is not 12 throws
            // ArgumentOutOfRangeException before the rest of the header is read.
            FormatTagBegin = DataConverter.ByteArrayToString(buffer);
            // Reads into the array returned by the Version getter, overwriting the current version
            // bytes in place. Any holder of that same array sees the new values.
            s.BaseStream.Read(Version, 0, Version.Length);
            Count = s.ReadUInt32();
            Size = s.ReadInt64();
            WritePosition = s.ReadInt64();
            NextPrimaryKey = s.ReadUInt32();
            buffer = new byte[TableHeader.FormatTagEnd_Length];
            s.BaseStream.Read(buffer, 0, buffer.Length);
            // The end tag likewise passes the 4-character check, so a mismatch fails only after
            // all numeric fields have been read.
            FormatTagEnd = DataConverter.ByteArrayToString(buffer);
        }

        #endregion
    }
}
