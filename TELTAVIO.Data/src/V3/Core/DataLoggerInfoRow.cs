using System;

namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// Die Geräte Stammdaten.
    /// </summary>
    public class DataLoggerInfoRow : IDataRow
    {
        /// <summary>
        /// Die Länge der Daten in der Datenbanktabelle.
        /// </summary>
        public static readonly int Length = 296;

        /// <summary>
        /// Short description of serial number.
        /// </summary>
        public const int SerialNumber_Length = 6;
        /// <summary>
        /// Short description of measure.
        /// </summary>
        public const int Description_Length = 50;
        /// <summary>
        /// Short description of factory name.
        /// </summary>
        public const int Company_Length = 50;
        /// <summary>
        /// Short description of street.
        /// </summary>
        public const int Street_Length = 50;
        /// <summary>
        /// Short description of postcode.
        /// </summary>
        public const int ZipCode_Length = 15;
        /// <summary>
        /// Short description of location.
        /// </summary>
        public const int Location_Length = 50;
        /// <summary>
        /// Short description of phone.
        /// </summary>
        public const int Phone_Length = 30;
        /// <summary>
        /// Die Geräte-Kennung.
        /// </summary>
        public const int DeviceTyp_Length = 20;

        /// <summary>
        /// Reserved for use by row manager.
        /// </summary>
        protected byte Flags;

        /// <summary>
        /// Serial number.
        /// </summary>
        public string SerialNumber;
        /// <summary>
        /// Short description of measure.
        /// </summary>
        public string Description;
        /// <summary>
        /// Short description of factroy name.
        /// </summary>
        public string Company;
        /// <summary>
        /// Short description of street.
        /// </summary>
        public string Street;
        /// <summary>
        /// Short description of postcode.
        /// </summary>
        public string ZipCode;
        /// <summary>
        /// Short description of location.
        /// </summary>
        public string Location;
        /// <summary>
        /// Short description of phone.
        /// </summary>
        public string Phone;

        /// <summary>
        /// Der Name des Gerätetyps.
        /// </summary>
        public string DeviceTyp;

        /// <summary>
        /// The firmware version of the device.
        /// </summary>
        public Version FirmwareVersion;

        /// <summary>
        /// Eindeutige Selektion (ID) dieser Datenzeile.
        /// </summary>
        private UInt64 pID;

        /// <summary>
        /// Constructor object.
        /// </summary>
        public DataLoggerInfoRow()
        {
            Flags = 0;
            ID = 0;

            // Six zeros fill SerialNumber_Length exactly.
            SerialNumber = "000000";
            Description = string.Empty;
            Company = string.Empty;
            Street = string.Empty;
            ZipCode = string.Empty;
            Location = string.Empty;
            Phone = string.Empty;
            DeviceTyp = string.Empty;

            // All four parts are given, so Build and Revision are 0 rather than -1 when written.
            FirmwareVersion = new Version(1, 0, 0, 0);
        }

        #region IDataRow Members

        /// <summary>
        /// Eindeutige Row ID für diesen Datensatz.
        /// </summary>
        public UInt64 ID
        {
            get
            {
                return pID;
            }

            set
            {
                pID = value;
            }
        }

        /// <summary>
        /// Ist true wenn die Row/Datenzeile gelöscht wurde ansonsten false.
        /// </summary>
        public Boolean IsDeleted
        {
            // Bit 0 of Flags is the deletion mark; other bits are ignored here.
            get { return (this.Flags & 0x01) != 0; }
        }

        /// <summary>
        /// Gebe die Länge eine Datenzeile in Byte zurück.
        /// </summary>
        public Int32 RowLength
        {
            // 296 bytes = 1 flag byte + 8 ID bytes + 271 string bytes (6+50+50+50+15+50+30+20) +
            // 16 bytes for the four Int32 version parts. Changing any field length or adding a
            // field means updating Length as well.
            get { return DataLoggerInfoRow.Length; }
        }

        /// <summary>
        /// Gekennzeichnete Zeile/Datensatz als gelöscht.
        /// </summary>
        public void Delete()
        {
            // Sets only bit 0 and keeps the other bits. Only Read clears it, because Read replaces
            // Flags with the stored byte.
            this.Flags |= 0x01;
        }

        /// <summary>
        /// Schreiben der Row/Datenzeile in ein BinaryWriter Object.
        /// </summary>
        /// <param name="writer">BinaryWriter Object.</param>
        public void Write(System.IO.BinaryWriter writer)
        {
            // The order of these writes is the stored row layout. Read must take the same fields
            // in the same order and sizes, or every later field is read from the wrong offset.
            writer.Write(this.Flags);
            writer.Write(this.ID);

            // Each string is written with its own _Length constant, so the row's total matches
            // RowLength.
            byte[] All = DataConverter.FixedStringToByteArray(this.SerialNumber, DataLoggerInfoRow.SerialNumber_Length);
            writer.BaseStream.Write(All, 0, All.Length);

            All = DataConverter.FixedStringToByteArray(this.Description, DataLoggerInfoRow.Description_Length);
            writer.BaseStream.Write(All, 0, All.Length);

            All = DataConverter.FixedStringToByteArray(this.Company, DataLoggerInfoRow.Company_Length);
            writer.BaseStream.Write(All, 0, All.Length);

            All = DataConverter.FixedStringToByteArray(this.Street, DataLoggerInfoRow.Street_Length);
            writer.BaseStream.Write(All, 0, All.Length);

            All = DataConverter.FixedStringToByteArray(this.ZipCode, DataLoggerInfoRow.ZipCode_Length);
            writer.BaseStream.Write(All, 0, All.Length);

            All = DataConverter.FixedStringToByteArray(this.Location, DataLoggerInfoRow.Location_Length);
            writer.BaseStream.Write(All, 0, All.Length);

            All = DataConverter.FixedStringToByteArray(this.Phone, DataLoggerInfoRow.Phone_Length);
            writer.BaseStream.Write(All, 0, All.Length);

            All = DataConverter.FixedStringToByteArray(this.DeviceTyp, DataLoggerInfoRow.DeviceTyp_Length);
            writer.BaseStream.Write(All, 0, All.Length);

            // Build and Revision are -1 when the Version was built with fewer than four parts, and
            // that -1 is written as is.
            writer.Write(this.FirmwareVersion.Major);
            writer.Write(this.FirmwareVersion.Minor);
            writer.Write(this.FirmwareVersion.Build);
            writer.Write(this.FirmwareVersion.Revision);
        }

        /// <summary>
        /// Lesen der Row/Datenzeile aus einen BinaryReader.
        /// </summary>
        /// <param name="reader">BinaryReader Object.</param>
        public void Read(System.IO.BinaryReader reader)
        {
            // This must mirror Write: flag byte, 8-byte ID, the eight fixed-width strings, then
            // four Int32 version parts.
            this.Flags = reader.ReadByte();
            this.ID = reader.ReadUInt64();

            byte[] All = new byte[DataLoggerInfoRow.SerialNumber_Length];
            reader.BaseStream.Read(All, 0, All.Length);
            this.SerialNumber = DataConverter.ByteArrayToString(All);

            All = new byte[DataLoggerInfoRow.Description_Length];
            reader.BaseStream.Read(All, 0, All.Length);
            this.Description = DataConverter.ByteArrayToString(All);

            All = new byte[DataLoggerInfoRow.Company_Length];
            reader.BaseStream.Read(All, 0, All.Length);
            this.Company = DataConverter.ByteArrayToString(All);

            All = new byte[DataLoggerInfoRow.Street_Length];
            reader.BaseStream.Read(All, 0, All.Length);
            this.Street = DataConverter.ByteArrayToString(All);

            All = new byte[DataLoggerInfoRow.ZipCode_Length];
            reader.BaseStream.Read(All, 0, All.Length);
            this.ZipCode = DataConverter.ByteArrayToString(All);

            All = new byte[DataLoggerInfoRow.Location_Length];
            reader.BaseStream.Read(All, 0, All.Length);
            this.Location = DataConverter.ByteArrayToString(All);

            All = new byte[DataLoggerInfoRow.Phone_Length];
            reader.BaseStream.Read(All, 0, All.Length);
            this.Phone = DataConverter.ByteArrayToString(All);

            All = new byte[DataLoggerInfoRow.DeviceTyp_Length];
            reader.BaseStream.Read(All, 0, All.Length);
            this.DeviceTyp = DataConverter.ByteArrayToString(All);

            int a = reader.ReadInt32();
            int b = reader.ReadInt32();
            int c = reader.ReadInt32();
            int d = reader.ReadInt32();

            // The four-argument Version constructor throws on negative parts, so a stored -1 (an
            // undefined Build or Revision) comes back as 0.
            if (a < 0) { a = 0; }
            if (b < 0) { b = 0; }
            if (c < 0) { c = 0; }
            if (d < 0) { d = 0; }

            this.FirmwareVersion = new Version(a, b, c, d);
        }

        #endregion
    }
}
