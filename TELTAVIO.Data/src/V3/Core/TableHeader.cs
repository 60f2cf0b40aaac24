/*
 * Describes the fixed-length header at the start of a table file: a begin tag, four version bytes,
 * the row count, file size, next write position, next primary key, and an end tag. Write and Read
 * handle these fields in the same order, so the two methods must stay matched. The property
 * setters enforce the fixed lengths, and Read assigns through them, so wrong lengths throw
 * ArgumentOutOfRangeException when a header is read as well as when it is set.
 */
using System;
using System.IO;

namespace TELTAVIO.Data.V3.Core
{
  public class TableHeader
  {
    #region Static
    public static readonly TableVersion DefaultVersion = new TableVersion(1, 3, 0, 0);
    /// <summary>
    /// The header is 52 bytes: a 12-byte begin tag, 4 version bytes, four 8-byte values, and a
    /// 4-byte end tag.
    /// </summary>
    public static readonly int Length = (FormatTagBegin_Length + 4) + (sizeof(ulong) * 2) + (sizeof(long) * 2) + 4;
    #endregion

    #region Definition
    /// <summary>
    /// Length of the begin tag in bytes and characters; the FormatTagBegin setter rejects strings
    /// of any other length.
    /// </summary>
    public const int FormatTagBegin_Length = 12;
    private string pFormatTagBegin = "############";
    public const int FormatTagEnd_Length = 4;
    private string pFormatTagEnd = "####";
    public const int Version_Length = 4;
    private byte[] pVersion = TableHeader.DefaultVersion.ToBytes();
    /// <summary>
    /// Count includes rows marked deleted; Size, WritePosition and NextPrimaryKey are byte sizes, a
    /// byte offset and the next key to assign.
    /// </summary>
    public UInt64 Count = 0;
    public Int64 Size = 0;
    public Int64 WritePosition = 0;
    public UInt64 NextPrimaryKey = 0;
    #endregion

    #region Constructer
    public TableHeader()
    { }
    #endregion


    #region Properties
    public string FormatTagBegin
    {
      get { return this.pFormatTagBegin; }
      set
      {
        if (value.Length != TableHeader.FormatTagBegin_Length)
          throw new ArgumentOutOfRangeException("FormatTagBegin", value,
            string.Concat("Der String muß aus ", TableHeader.FormatTagBegin_Length, "-Zeichen bestehen."));
        this.pFormatTagBegin = value;
      }
    }
    public string FormatTagEnd
    {
      get { return this.pFormatTagEnd; }
      set
      {
        if (value.Length != TableHeader.FormatTagEnd_Length)
          throw new ArgumentOutOfRangeException("FormatTagEnd", value,
            string.Concat("Der String muß aus ", TableHeader.FormatTagEnd_Length, "-Zeichen bestehen."));
        this.pFormatTagEnd = value;
      }
    }
    public byte[] Version
    {
      get { return this.pVersion; }
      set
      {
        if (value.Length != TableHeader.Version_Length)
          throw new ArgumentOutOfRangeException("FormatTagBegin", value,
            string.Concat("Das Byte-Array muß aus ", TableHeader.Version_Length, "-Elementen bestehen."));
        this.pVersion = value;
      }
    }
    #endregion

    #region Methodes
    /// <summary>
    /// Writes the tags and version bytes directly to the base stream, and the four numbers through
    /// BinaryWriter, 8 bytes each in little-endian order.
    /// </summary>
    public void Write(BinaryWriter w)
    {
      byte[] tag1 = DataConverter.FixedStringToByteArray(this.FormatTagBegin, TableHeader.FormatTagBegin_Length);
      w.BaseStream.Write(tag1, 0, tag1.Length);
      w.BaseStream.Write(this.Version, 0, this.Version.Length);

      w.Write(this.Count);
      w.Write(this.Size);
      w.Write(this.WritePosition);
      w.Write(this.NextPrimaryKey);

      tag1 = DataConverter.FixedStringToByteArray(this.FormatTagEnd, TableHeader.FormatTagEnd_Length);
      w.BaseStream.Write(tag1, 0, tag1.Length);
    }
    public void Read(BinaryReader r)
    {
      byte[] tag1 = new byte[TableHeader.FormatTagBegin_Length];
      r.BaseStream.Read(tag1, 0, tag1.Length);
      this.FormatTagBegin = DataConverter.ByteArrayToString(tag1);
      // Version
      r.BaseStream.Read(this.Version, 0, this.Version.Length);

      // These reads must follow the order used in Write: Count, Size, WritePosition,
      // NextPrimaryKey.
      this.Count = r.ReadUInt64();
      this.Size = r.ReadInt64();
      this.WritePosition = r.ReadInt64();
      this.NextPrimaryKey = r.ReadUInt64();

      tag1 = new byte[TableHeader.FormatTagEnd_Length];
      r.BaseStream.Read(tag1, 0, tag1.Length);
      this.FormatTagEnd = DataConverter.ByteArrayToString(tag1);
    }
    #endregion

  }
}
