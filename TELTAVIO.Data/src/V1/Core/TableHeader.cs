/*
 * Holds the fixed-size header at the start of a table file and serializes it field by field in one
 * fixed order: begin tag, version bytes, row count, size, write position, next key, end tag. Write
 * and Read must keep that same order, and Length sums the same fields so callers can seek past the
 * header to the first row. The tag and version setters reject values of the wrong length, so each
 * field keeps its fixed width on disk.
 */
using System;
using System.IO;

namespace TELTAVIO.Data.V1.Core
{
    public class TableHeader
    {
        public const Int32 FormatTagBegin_Length = 12;
        public const Int32 FormatTagEnd_Length = 4;
        public const Int32 Version_Length = 4;

        /// <summary>
        /// Count, Size, WritePosition and NextPrimaryKey are public fields that callers update
        /// directly before calling Write; BinaryWriter stores them little-endian as 4, 8, 8 and 4
        /// bytes.
        /// </summary>
        public UInt32 Count;
        public Int64 Size;
        public Int64 WritePosition;
        public UInt32 NextPrimaryKey;

        private String pFormatTagBegin = "########";
        private String pFormatTagEnd = "####";
        private Byte[] pVersion = new Byte[] { 1, 0, 0, 0 };

        public String FormatTagBegin
        {
            get
            {
                return pFormatTagBegin;
            }
            set
            {
                // Read also assigns through this setter, so a tag that converts to a string of
                // another length makes Read throw instead of storing a misaligned header.
                if (value.Length != FormatTagBegin_Length)
                    throw new ArgumentOutOfRangeException("FormatTagBegin", value, "Der String muß aus " + FormatTagBegin_Length + "-Zeichen bestehen.");
                pFormatTagBegin = value;
            }
        }
        public String FormatTagEnd
        {
            get
            {
                return pFormatTagEnd;
            }
            set
            {
                if (value.Length != FormatTagEnd_Length)
                    throw new ArgumentOutOfRangeException("FormatTagEnd", value, "Der String muß aus " + FormatTagEnd_Length + "-Zeichen bestehen.");
                pFormatTagEnd = value;
            }
        }
        public Byte[] Version
        {
            get
            {
                return pVersion;
            }
            set
            {
                if (value.Length != Version_Length)
                    throw new ArgumentOutOfRangeException("FormatTagBegin", value, "Das Byte-Array muß aus " + Version_Length + "-Elementen bestehen.");
                pVersion = value;
            }
        }

        /// <summary>
        /// Byte size of the header on disk, which is also the file offset of the first row.
        /// Example: 12 + 4 + 4 + 8 + 8 + 4 + 4 = 44 bytes.
        /// </summary>
        public static Int32 Length
        {
            get
            {
                Int32 l = 0;
                l += FormatTagBegin_Length;             // FormatTagBegin
                l += Version_Length;                    // Version
                l += 4;                                 // Count
                l += 8;                                 // Size
                l += 8;                                 // WritePosition
                l += 4;                                 // NextPrimaryKey
                l += FormatTagEnd_Length;               // FormatTagEnd
                return l;
            }
        }

        public void Write(BinaryWriter s)
        {
            Byte[] b = DataConverter.FixedStringToByteArray(FormatTagBegin, FormatTagBegin_Length);
            s.BaseStream.Write(b, 0, b.Length);
            // Version goes to the stream as its four raw bytes, without passing through
            // DataConverter.
            s.BaseStream.Write(Version, 0, Version.Length);
            s.Write(Count);
            s.Write(Size);
            s.Write(WritePosition);
            s.Write(NextPrimaryKey);
            b = DataConverter.FixedStringToByteArray(FormatTagEnd, FormatTagEnd_Length);
            s.BaseStream.Write(b, 0, b.Length);
        }
        public void Read(BinaryReader s)
        {
            Byte[] b = new Byte[FormatTagBegin_Length];
            // The tags are read as fixed-width byte blocks straight from the base stream, which
            // keeps the numeric fields that follow at their expected offsets.
            s.BaseStream.Read(b, 0, b.Length);
            FormatTagBegin = DataConverter.ByteArrayToString(b);
            // Reads into the array that Version currently refers to, overwriting it in place
            // instead of allocating a new one, so any other holder of that array sees the new
            // bytes.
            s.BaseStream.Read(Version, 0, Version.Length);
            Count = s.ReadUInt32();
            Size = s.ReadInt64();
            WritePosition = s.ReadInt64();
            NextPrimaryKey = s.ReadUInt32();
            b = new Byte[FormatTagEnd_Length];
            s.BaseStream.Read(b, 0, b.Length);
            FormatTagEnd = DataConverter.ByteArrayToString(b);
        }
    }
}
