/*
 * Holds a logger's descriptive data: serial number, description, company, address fields, phone,
 * device type and firmware version. It serializes this as a flag byte, a uint ID, fixed-width text
 * fields and four Int32 version parts. Write and Read go through the fields in the same order, and
 * Length adds up the widths they use. DataConverter turns each text field into a byte array of the
 * requested width and back. A deletion mark is bit 0x1 of the leading flag byte, so rows are
 * flagged rather than removed.
 */
using System;
using System.IO;

namespace TELTAVIO.Data.V2.Core
{
    public class DataLoggerInfoRow
    {
        #region Constructor
        public DataLoggerInfoRow()
        {
            this.Flags = 0x0;
            this.ID = 0;

            // Six characters, matching the width of the serial number field.
            SerialNumber = "000000";
            Description = String.Empty;
            Company = String.Empty;
            Street = String.Empty;
            ZipCode = String.Empty;
            Location = String.Empty;
            Phone = String.Empty;
            DeviceTyp = String.Empty;
            // With all four parts set, a default row writes 1, 0, 0, 0 rather than any -1 parts.
            FirmwareVersion = new Version(1, 0, 0, 0);
        }
        #endregion

        #region Properties
        public bool IsDeleted
        {
            get
            {
                return (this.Flags & 0x1) > 0;
            }
        }
        #endregion

        #region Methods
        public void Delete()
        {
            // Only sets the deletion bit; nothing here clears it, and Write persists it in Flags.
            this.Flags |= 0x1;
        }

        #endregion

        #region Static Values, Properties
        /// <summary>
        /// Length, Write and Read use the literal 6 and 50 for serial number, description, company,
        /// street and location instead of these constants. A width change therefore has to be made
        /// in each of those places.
        /// </summary>
        public const int SerialNumber_Length = 6;
        public const int Description_Length = 50;
        public const int Company_Length = 50;
        public const int Street_Length = 50;
        public const int ZipCode_Length = 15;
        public const int Location_Length = 50;
        public const int Phone_Length = 30;
        public const int DeviceTyp_Length = 20;
        #endregion

        #region Protected Values, Properties
        protected byte Flags;
        #endregion

        #region Public Values, Properties
        public uint ID;
        public string SerialNumber;
        public string Description;
        public string Company;
        public string Street;
        public string ZipCode;
        public string Location;
        public string Phone;
        public string DeviceTyp;
        public Version FirmwareVersion;
        #endregion

        #region Static Methods
        public static int Length
        {
            get
            {
                // The sum is 1 + 4 + 6 + 50 + 50 + 50 + 15 + 50 + 30 + 20 + 16 = 292 bytes. This
                // holds only if each fixed-string conversion yields exactly the requested number
                // of bytes.
                int length = 0;
                length += sizeof(byte);         // Flags
                length += sizeof(uint);         // ID
                length += 6;                    // SerialNumber
                length += 50;                   // Description
                length += 50;                   // Company
                length += 50;                   // Street
                length += ZipCode_Length;       // ZipCode
                length += 50;                   // Location
                length += Phone_Length;         // Phone
                length += DeviceTyp_Length;     // DeviceType
                length += sizeof(int) * 4;      // FirmwareVersion
                return length;
            }
        }


        #endregion

        #region Public Methods

        

        public void Write(BinaryWriter s)
        {
            byte[] temp;
            s.Write(Flags);
            s.Write(this.ID);
            // Each text field is written at the same width Read later allocates. If any one width
            // differs, every later field, including the version, is read from the wrong offset.
            temp = DataConverter.FixedStringToByteArray(SerialNumber, 6);
            s.BaseStream.Write(temp, 0, temp.Length);
            temp = DataConverter.FixedStringToByteArray(Description, 50);
            s.BaseStream.Write(temp, 0, temp.Length);
            temp = DataConverter.FixedStringToByteArray(Company, 50);
            s.BaseStream.Write(temp, 0, temp.Length);
            temp = DataConverter.FixedStringToByteArray(Street, 50);
            s.BaseStream.Write(temp, 0, temp.Length);
            temp = DataConverter.FixedStringToByteArray(ZipCode, DataLoggerInfoRow.ZipCode_Length);
            s.BaseStream.Write(temp, 0, temp.Length);
            temp = DataConverter.FixedStringToByteArray(Location, 50);
            s.BaseStream.Write(temp, 0, temp.Length);
            temp = DataConverter.FixedStringToByteArray(Phone, DataLoggerInfoRow.Phone_Length);
            s.BaseStream.Write(temp, 0, temp.Length);
            temp = DataConverter.FixedStringToByteArray(DeviceTyp, DataLoggerInfoRow.DeviceTyp_Length);
            s.BaseStream.Write(temp, 0, temp.Length);
            // System.Version reports -1 for an unset Build or Revision, so a two-part version such
            // as 2.1 is written as 2, 1, -1, -1.
            s.Write(FirmwareVersion.Major);
            s.Write(FirmwareVersion.Minor);
            s.Write(FirmwareVersion.Build);
            s.Write(FirmwareVersion.Revision);
        }

        public void Read(BinaryReader s)
        {
            byte[] temp;
            Flags = s.ReadByte();
            this.ID = s.ReadUInt32();
            // Each text field gets a fresh buffer of its own width, so a shorter field never
            // carries over bytes from a longer one.
            temp = new byte[6];
            s.BaseStream.Read(temp, 0, temp.Length);
            SerialNumber = DataConverter.ByteArrayToString(temp);

            temp = new byte[50];
            s.BaseStream.Read(temp, 0, temp.Length);
            Description = DataConverter.ByteArrayToString(temp);

            temp = new byte[50];
            s.BaseStream.Read(temp, 0, temp.Length);
            Company = DataConverter.ByteArrayToString(temp);

            temp = new byte[50];
            s.BaseStream.Read(temp, 0, temp.Length);
            Street = DataConverter.ByteArrayToString(temp);

            temp = new byte[DataLoggerInfoRow.ZipCode_Length];
            s.BaseStream.Read(temp, 0, temp.Length);
            ZipCode = DataConverter.ByteArrayToString(temp);

            temp = new byte[50];
            s.BaseStream.Read(temp, 0, temp.Length);
            Location = DataConverter.ByteArrayToString(temp);

            temp = new byte[DataLoggerInfoRow.Phone_Length];
            s.BaseStream.Read(temp, 0, temp.Length);
            Phone = DataConverter.ByteArrayToString(temp);

            temp = new byte[DataLoggerInfoRow.DeviceTyp_Length];
            s.BaseStream.Read(temp, 0, temp.Length);
            DeviceTyp = DataConverter.ByteArrayToString(temp);

            int major = s.ReadInt32();
            int minor = s.ReadInt32();
            int build = s.ReadInt32();
            int revision = s.ReadInt32();
            // Negative parts are clamped to 0 because the four-argument Version constructor
            // rejects negative values. A stored 2, 1, -1, -1 therefore comes back as 2.1.0.0.
            if (major < 0) major = 0;
            if (minor < 0) minor = 0;
            if (build < 0) build = 0;
            if (revision < 0) revision = 0;
            FirmwareVersion = new Version(major, minor, build, revision);

        }
        #endregion
    }
}
