/*
 * Holds one fixed-size binary record that describes a data logger, and moves it to and from a
 * stream. Write and Read walk the fields in the same order: a flag byte, a 32-bit ID, eight text
 * fields each in a slot sized by its _Length constant, then four 32-bit firmware version parts. A
 * change to one of these methods must therefore be mirrored in the other and in Length. Deletion
 * is only logical: Delete sets a flag bit that IsDeleted reports, and the record stays where it
 * is.
 */
using System;
using System.IO;

namespace TELTAVIO.Data.V1.Core
{
    /// <summary>
    /// Die Datenbankzeile der Datenloggerinformationstabelle
    /// </summary>
    public class DataLoggerInfoRow
    {
        /// <summary>
        /// Slot sizes in bytes for the text fields. Length, Write and Read all use them, so
        /// changing one changes the size of every stored row.
        /// </summary>
        public const int SerialNumber_Length = 6;
        public const int Description_Length = 50;
        public const int Company_Length = 50;
        public const int Street_Length = 50;
        public const int ZipCode_Length = 15;
        public const int Location_Length = 50;
        public const int Phone_Length = 30;
        public const int DeviceTyp_Length = 20;

        #region Fields

        /// <summary>
        /// Bit 0 marks the row as deleted. Read loads the whole byte and Write stores it again, so
        /// other bits read from a stream survive a round trip.
        /// </summary>
        protected byte Flags;
        public UInt32 ID;
        public String SerialNumber;
        public String Description;
        public String Company;
        public String Street;
        public String ZipCode;
        public String Location;
        public String Phone;
        public String DeviceTyp;
        public Version FirmwareVersion;

        #endregion

        #region Properties

        /// <summary>
        /// Zeigt an, ob die Tabelle gelöscht wurde
        /// </summary>
		public bool IsDeleted
		{
			get
			{
                return ((Flags & 1) == 1);
			}
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public DataLoggerInfoRow()
        {
            Flags = 0;
            ID = 0;
            // Six zero digits fill the whole SerialNumber slot.
            SerialNumber = "000000";
            Description = string.Empty;
            Company = string.Empty;
            Street = string.Empty;
            ZipCode = string.Empty;
            Location = string.Empty;
            Phone = string.Empty;
            DeviceTyp = string.Empty;
            // All four components are given, so Build and Revision are 0 rather than -1, and Write
            // stores non-negative values.
            FirmwareVersion = new Version(1,0,0,0);
        }

        #endregion

        #region Base Member

        /// <summary>
        /// Entfernt die Datenzeile logisch
        /// </summary>
        public void Delete()
        {
            // The OR leaves the other bits of Flags unchanged, and no member of this class clears
            // the mark again.
            Flags |= 1;
        }

        #endregion

        #region Static Member

        /// <summary>
        /// Size in bytes of one serialized row, summed from the layout: 1 + 4 + 6 + 50 + 50 + 50 +
        /// 15 + 50 + 30 + 20 + 16 = 292. It agrees with Write only while the converter returns
        /// arrays of exactly the requested length.
        /// </summary>
        public static Int32 Length
		{
			get 
			{ 
				// Speicherverbrauch berechnen
				Int32 size = 0;
				size += 1;				// Flags
				size += (Int32)4;		// ID
				size += SerialNumber_Length;		// SerialNumber 
				size += Description_Length;		// Description
				size += Company_Length;		// Company
				size += Street_Length;		// Street
				size += ZipCode_Length;		// ZipCode 
				size += Location_Length;		// Location
				size += Phone_Length;		// Phone 
				size += DeviceTyp_Length;		// DeviceTyp
				size += 4 * 4;              // FirmwareVersion

				return size;
			}
		}

        #endregion

        #region Methods

        /// <summary>
        /// Daten in Binär Writer schreiben
        /// </summary>
        /// <param name="s">Datenstrom</param>
        public void Write(BinaryWriter s)
        {
            // BinaryWriter stores the flag as one byte and ID as four little-endian bytes, which
            // are the first 5 bytes counted in Length.
            s.Write(Flags);
            s.Write(ID);

            // SerialNumber - 6 byte
            byte[] d = DataConverter.FixedStringToByteArray(SerialNumber, SerialNumber_Length);
            // Each slot is written with whatever length the converter returns, but Read takes
            // exactly the _Length constant, so the two must agree.
            s.BaseStream.Write(d, 0, d.Length);
            // Description - 50 byte
            d = DataConverter.FixedStringToByteArray(Description, Description_Length);
            s.BaseStream.Write(d, 0, d.Length);
            // Company - 50 byte
            d = DataConverter.FixedStringToByteArray(Company, Company_Length);
            s.BaseStream.Write(d, 0, d.Length);
            // Street - 50 byte
            d = DataConverter.FixedStringToByteArray(Street, Street_Length);
            s.BaseStream.Write(d, 0, d.Length);
            // ZipCode - 15 byte
            d = DataConverter.FixedStringToByteArray(ZipCode, ZipCode_Length);
            s.BaseStream.Write(d, 0, d.Length);
            // Location - 50 byte
            d = DataConverter.FixedStringToByteArray(Location, Location_Length);
            s.BaseStream.Write(d, 0, d.Length);
            // Phone - 30 byte
            d = DataConverter.FixedStringToByteArray(Phone, Phone_Length);
            s.BaseStream.Write(d, 0, d.Length);
            // DeviceTyp -20 byte
            d = DataConverter.FixedStringToByteArray(DeviceTyp, DeviceTyp_Length);
            s.BaseStream.Write(d, 0, d.Length);

            // Version components are Int32 and take four bytes each. A Version built with fewer
            // components would store -1 for the missing ones.
            s.Write(FirmwareVersion.Major);
            s.Write(FirmwareVersion.Minor);
            s.Write(FirmwareVersion.Build);
            s.Write(FirmwareVersion.Revision);
        }
        /// <summary>
        /// Daten von Binär Reader lesen
        /// </summary>
        /// <param name="s">Datenstrom</param>
        public void Read(BinaryReader s)
        {
            // Fields are read back in the same order and widths that Write used.
            Flags = s.ReadByte();
            ID = s.ReadUInt32();
            byte[] d;
            // SerialNumber - 6 byte
            d = new byte[SerialNumber_Length];
            s.BaseStream.Read(d, 0, d.Length);
            SerialNumber = DataConverter.ByteArrayToString(d);
            // Description - 50 byte
            d = new byte[Description_Length];
            s.BaseStream.Read(d, 0, d.Length);
            Description = DataConverter.ByteArrayToString(d);
            // Company - 50 byte
            d = new byte[Company_Length];
            s.BaseStream.Read(d, 0, d.Length);
            Company = DataConverter.ByteArrayToString(d);
            // Street - 50 byte
            d = new byte[Street_Length];
            s.BaseStream.Read(d, 0, d.Length);
            Street = DataConverter.ByteArrayToString(d);
            // ZipCode - 15 byte
            d = new byte[ZipCode_Length];
            s.BaseStream.Read(d, 0, d.Length);
            ZipCode = DataConverter.ByteArrayToString(d);
            // Location - 50 byte
            d = new byte[Location_Length];
            s.BaseStream.Read(d, 0, d.Length);
            Location = DataConverter.ByteArrayToString(d);
            // Phone - 30 byte
            d = new byte[Phone_Length];
            s.BaseStream.Read(d, 0, d.Length);
            Phone = DataConverter.ByteArrayToString(d);
            // DeviceTyp - 20 byte
            d = new byte[DeviceTyp_Length];
            s.BaseStream.Read(d, 0, d.Length);
            DeviceTyp = DataConverter.ByteArrayToString(d);

            int major = s.ReadInt32();
            int minor = s.ReadInt32();
            int build = s.ReadInt32();
            int revision = s.ReadInt32();
            // Negative parts are clamped to 0 because the four-argument Version constructor throws
            // ArgumentOutOfRangeException for negative values. For example, a stored -1 for Build
            // becomes 0.
            if (major < 0) major = 0;
            if (minor < 0) minor = 0;
            if (build < 0) build = 0;
            if (revision < 0) revision = 0;
            FirmwareVersion = new Version(major, minor, build, revision);
        }

        #endregion
    }
}
