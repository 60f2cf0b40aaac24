/*
 * Holds one measurement row (IDs, a number, a timestamp and optional pressure, temperature and
 * pulse) and turns it into a fixed-size binary record and back. Write and Read must keep the same
 * field order. Each nullable value is preceded by a flag byte whose 0x02 bit marks it as absent,
 * and a placeholder value is still written, so every record takes the bytes that Length reports.
 * Deletion only sets a bit in the leading byte.
 */
namespace TELTAVIO.Data.V1.Core
{
  using System;
  using System.IO;
  
  /// <summary>
  /// </summary>
  public class PreDatLogMesurementRow
  {
    public uint ID;
    
    public uint RecordID;
    
    public uint Number;
    
    public Devices.TELTAVIODateTime Stamp;
    
    /// <summary>
    /// Null means no value; it is stored as a flag byte with bit 0x02 set, followed by a NaN
    /// placeholder.
    /// </summary>
    public float? Preasure;
    
    public float? Temperature;
    
    public uint? Pulse;
    
    // bit 1: Status = gelöscht ein oder aus.
    protected byte RowFlags;
    
    /// <summary>
    /// </summary>
    public PreDatLogMesurementRow()
    {
      this.RowFlags = 0;
      this.ID = 0;
      this.RecordID = 0;
      this.Number = 0;
      this.Stamp = new Devices.TELTAVIODateTime();
      this.Preasure = null;
      this.Temperature = null;
      this.Pulse = null;
    }
    
    /// <summary>
    /// 
    /// </summary>
    public bool IsDeleted
    {
      get {
        // Only bit 0x01 of RowFlags is tested, so other bits in the leading byte do not affect
        // deletion.
        return (((this.RowFlags & 0x01) == 0) ? false : true);
      }
    }
    
    /// <summary>
    /// </summary>
    public void Delete()
    {
      // Sets bit 0x01 and keeps the other bits; no member here clears it again.
      this.RowFlags |= 0x01;
    }

    /// <summary>
    /// </summary>
    protected byte PreasureFlag
    {
      get
      {
        byte f = 0;
        if (!this.Preasure.HasValue)
        {
          // Bit 0x02 is the "no value" marker that Read tests; a present value gives a flag byte
          // of 0.
          f |= 2;
        }

        return f;
      }
    }
    
    /// <summary>
    /// </summary>
    protected byte TemperatureFlag
    {
      get
      {
        byte f = 0;
        if (!this.Temperature.HasValue)
        {
          f |= 2;
        }

        return f;
      }
    }
    
    /// <summary>
    /// </summary>
    protected byte PulseFlag
    {
      get
      {
        byte f = 0;
        if (!this.Pulse.HasValue)
        {
          f |= 2;
        }

        return f;
      }
    }

    /// <summary>
    /// </summary>
    public static int Length
    {
      get
      {
        // Adds up to 34 bytes: 1 flag byte + 3 × 4 for ID, RecordID and Number + 6 for Stamp + 3 ×
        // (1 flag + 4 value).
        int l = 0;

        l += 1;  // Ignore Byte
        l += 4; // ID;
        l += 4; // RecordID;
        l += 4; // Number;

        // Counts Stamp as 6 bytes, the same size as the buffer Read fills for it.
        l += 6; // Stamp;

        // Preasure
        l += 1; // NULL=>true/false;
        l += 4; // Value;

        // Temperatur
        l += 1; // NULL=>true/false;
        l += 4; // Value;

        // Pulse
        l += 1; // NULL=>true/false;
        l += 4; // Value;
        return l;
      }
    }

    /// <summary>
    /// </summary>
    /// <param name="w"></param>
    public void Write(BinaryWriter w)
    {
      w.Write (this.RowFlags);
      w.Write (this.ID);
      w.Write (this.RecordID);
      w.Write (this.Number);

      // The stamp bytes go straight to the underlying stream, between the integers and the first
      // flag byte.
      byte[] src = this.Stamp.ToArray();
      w.BaseStream.Write(src, 0, src.Length);

      w.Write (this.PreasureFlag);

      if (this.Preasure.HasValue)
      {
        w.Write (this.Preasure.Value);
      }
      else
      {
        // The NaN placeholder keeps the slot 4 bytes wide, so the record length stays fixed when
        // the value is missing.
        w.Write((Single)Single.NaN);
      }

      w.Write (this.TemperatureFlag);
      if (this.Temperature.HasValue)
      {
        w.Write (this.Temperature.Value);
      }
      else
      {
        w.Write((Single)Single.NaN);
      }

      w.Write (this.PulseFlag);
      if (this.Pulse.HasValue)
      {
        w.Write (this.Pulse.Value);
      }
      else
      {
        // A missing pulse still takes 4 bytes; the 0 is ignored on read because the flag marks it
        // absent.
        w.Write  ((UInt32) 0);
      }
    }
    
    /// <summary>
    /// 
    /// </summary>
    /// <param name="r"></param>
    public void Read(BinaryReader r)
    {
      byte[] tmp = new byte[6];
      this.RowFlags = r.ReadByte();
      this.ID = r.ReadUInt32();
      this.RecordID = r.ReadUInt32();
      this.Number = r.ReadUInt32();
      r.BaseStream.Read(tmp, 0, tmp.Length);
      this.Stamp.Assign(tmp, 0);

      // The value is read even when the flag marks it absent, so the stream moves past the whole
      // 5-byte slot and the next field lines up.
      byte f = r.ReadByte();
      Single v = r.ReadSingle();
      if ((f & 0x02) != 0)
      {
        this.Preasure = null;
      }
      else
      {
        this.Preasure = v;
      }

      f = r.ReadByte();
      v = r.ReadSingle();
      if ((f & 0x02) != 0)
      {
        this.Temperature = null;
      }
      else
      {
        this.Temperature = v;
      }

      f = r.ReadByte();
      UInt32 u = r.ReadUInt32();
      if ((f & 0x02) != 0)
      {
        this.Pulse = null;
      }
      else
      {
        this.Pulse = u;
      }
    }
  }
}
