using System;

namespace TELTAVIO.Devices
{
	/// <summary>
	/// Describes one protocol operation: its kind, two-byte code and the allowed data length and
	/// payload type.
	/// </summary>
	public class OperationCodeID
	{
	/// <summary>
	/// Verschiedene Anwendungsarten.
	/// </summary>
		public enum OperationKind
		{
			/// <summary>
			/// Datenanforderung.
			/// </summary>
			Read = 0,
		
			/// <summary>
			/// ?Datenrückmeldung.
			/// </summary>
			Write = 1,
		
			/// <summary>
			/// Kommando.
			/// </summary>
			Command = 2,
		
			/// <summary>
			/// Kommando vom tester -> DataLogger trifft nicht zu (?Aussagekräftig?).
			/// </summary>
			Nack = 3,
		}

        /// <summary>
        /// Speicherort des OPC.
        /// </summary>
		private OperationKind kind;

        /// <summary>
        /// Kommppakete.
        /// </summary>
		private ushort opc;

        /// <summary>
        /// Hi-Body des OPC.
        /// </summary>
		private byte opc1;

        /// <summary>
        /// Lo-Body des OPC.
        /// </summary>
		private byte opc2;

        /// <summary>
        /// Minimale Länge der Daten.
        /// </summary>
        private byte minLength;

        /// <summary>
        /// Maximale Länge der Daten.
        /// </summary>
        private byte maxLength;

        /// <summary>
        /// Datentype.
        /// </summary>
		private Type operationType;

        /// <summary>
        /// Initialisiert die Instanz der Operation mit vollständigen Daten.
        /// </summary>
        /// <param name="kind">Anwendungsart.</param>
        /// <param name="opc1">Hi</param>
        /// <param name="opc2">Lo</param>
        /// <param name="operationType">Type</param>
        /// <param name="minLength">minLength</param>
        /// <param name="maxLength">maxLength</param>
		public OperationCodeID( OperationKind kind, byte opc1, byte opc2, Type operationType, byte minLength, byte maxLength )
		{
			this.Kind = kind;
			// Combines the two bytes high first, e.g. opc1 0x12 and opc2 0x34 give 0x1234; the
			// result never exceeds 0xFFFF, so the cast does not lose bits.
			this.OPC = ( ushort )( ( opc1 << 8 ) + opc2 );
			// The separate bytes are stored alongside OPC, so all three must be set together to
			// stay consistent.
			this.OPC1 = opc1;
			this.OPC2 = opc2;
			this.OperationType = operationType;
			this.MinLength = minLength;
			// No check that minLength is at most maxLength; both are taken as given.
			this.MaxLength = maxLength;
		}

        /// <summary>
        /// Initialisiert die Instanz der Operation ohne Längen- und Datentype.
        /// </summary>
        /// <param name="kind">Anwendungsart.</param>
        /// <param name="opc1">Hi</param>
        /// <param name="opc2">Lo</param>
		public OperationCodeID( OperationKind kind, byte opc1, byte opc2 )
		{
			this.Kind = kind;
			this.OPC = ( ushort )( ( opc1 << 8 ) + opc2 );
			this.OPC1 = opc1;
			this.OPC2 = opc2;
			// Without a type and lengths, 0 for both lengths means no length information, not a
			// payload of exactly zero bytes.
			this.OperationType = null;
			this.MinLength = 0;
			this.MaxLength = 0;
		}

        /// <summary>
        /// Liefert die Anwendungsart.
        /// </summary>
		public OperationKind Kind
		{
			// Setters are private, so an instance cannot change after construction.
			get { return this.kind; }
			private set { this.kind = value; }
		}

        /// <summary>
        /// Liefert das Kommnandopaket.
        /// </summary>
		public ushort OPC
		{
			get { return this.opc; }
			private set { this.opc = value; }
		}

        /// <summary>
        /// Liefert Hi des Kommandopakets.
        /// </summary>
		public byte OPC1
		{
			get { return this.opc1; }
			private set { this.opc1 = value; }
		}

        /// <summary>
        /// Liefert Lo des Kommandopakets.
        /// </summary>
		public byte OPC2
		{
			get { return this.opc2; }
			private set { this.opc2 = value; }
		}

        /// <summary>
        /// Liefert die minimale Paketlänge.
        /// </summary>
        public byte MinLength
        {
            get { return this.minLength; }
            private set { this.minLength = value; }
        }

        /// <summary>
        /// Liefert die maximale Paketlänge.
        /// </summary>
        public byte MaxLength
        {
            get { return this.maxLength; }
            private set { this.maxLength = value; }
        }

        /// <summary>
        /// Liefert den Paketdatentyp.
        /// </summary>
		public Type OperationType
		{
			get { return this.operationType; }
			private set { this.operationType = value; }
		}
	}
}
