/*
 * Numeric codes for the fields of a hydrant inspection form. Groups declared as short hold one
 * value at a time. The ushort and byte groups use powers of two as flags, so several can be stored
 * together with bitwise OR: Underfloor_FunctionCheck | Underfloor_Emptied is 6.
 */
namespace ZenveRex
{
    /// <summary>
    /// Holds constants only and no state or behavior.
    /// </summary>
    public class HydrantFormV01
    {
        //Verrohrung im Unterflurbereich
        public const short PlumbingFixtures_None = 0;
        /// <summary>
        /// Plumbing location codes are mutually exclusive, with 0 meaning none.
        /// </summary>
        public const short PlumbingFixtures_Underfloor = 1;
        public const short PlumbingFixtures_AboveFloor = 2;
        //Fabrikat Hydrant
        public const short Manufacturer_Unknown = 0;
        /// <summary>
        /// Manufacturer codes are plain identifiers; 0 means unknown.
        /// </summary>
        public const short Manufacturer_AVK = 1;
        public const short Manufacturer_Erhard = 2;
        public const short Manufacturer_Schmieding = 3;
        public const short Manufacturer_Hawle = 4;
        //Material Hydrant
        public const short Material_Unknown = 0;
        public const short Material_GGG = 1;
        public const short Material_PE = 2;
        //PN Leitung
        public const short PN_Unknown = 0;
        /// <summary>
        /// PN and DN codes equal the nominal figure itself, so a stored 16 means PN16 and 100 means
        /// DN100.
        /// </summary>
        public const short PN10 = 10;
        public const short PN16 = 16;
        //DN Hydrant
        public const short DN_Unknown = 0;
        public const short DN80 = 80;
        public const short DN100 = 100;
        //Überbaulänge Leitung
        public const short OverallLength_Unknown = 0;
        /// <summary>
        /// These are codes 1 and 2, not lengths; the comments give the approximate lengths they
        /// stand for.
        /// </summary>
        public const short OverallLength_Short = 1;     // ca. 1250 mm
        public const short OverallLength_Long = 2;      // ca. 2000 mm
        //Nennweite Leitung
        public const short LineDimension_Unknown = 0;
        /// <summary>
        /// Line dimension codes equal the nominal width they name, with 0 for unknown.
        /// </summary>
        public const short LineDimension_50 = 50;
        public const short LineDimension_80 = 80;
        public const short LineDimension_100 = 100;
        public const short LineDimension_150 = 150;
        public const short LineDimension_200 = 200;
        public const short LineDimension_250 = 250;
        public const short LineDimension_300 = 300;
        public const short LineDimension_350 = 350;
        public const short LineDimension_400 = 400;
        public const short LineDimension_450 = 450;
        public const short LineDimension_500 = 500;
        public const short LineDimension_550 = 550;
        public const short LineDimension_600 = 600;
        public const short LineDimension_700 = 700;
        public const short LineDimension_800 = 800;
        //Unterflur-überprüft
        public const ushort Underfloor_None = 0;
        /// <summary>
        /// Flag bits; a check of dust cover and street cap location is stored as 1 | 8 = 9.
        /// </summary>
        public const ushort Underfloor_DustCoverAvailable = 1;
        public const ushort Underfloor_FunctionCheck = 2;
        public const ushort Underfloor_Emptied = 4;
        public const ushort Underfloor_LocationOfStreetCap = 8;
        //Überflur-überprüft
        public const ushort AboveFloor_None = 0;
        /// <summary>
        /// Flag bits for the above-floor checks, combinable like the underfloor group.
        /// </summary>
        public const ushort AboveFloor_Fallmantel = 1;
        public const ushort AboveFloor_FunctionCheck = 2;
        public const ushort AboveFloor_SealableLid = 4;
        //Mangel-festgestellt
        public const short Defect_None = 0;
        /// <summary>
        /// Defect status is a single value, not a flag.
        /// </summary>
        public const short Defect_Fixed = 1;
        public const short Defect_NotResolved = 2;
        //Folgeprüfung
        public const short TestCycle_None = 0;      // no following test
        /// <summary>
        /// The code equals the years until the next test, with 0 meaning no further test.
        /// </summary>
        public const short TestCycle_1Year = 1;     // test in one year
        public const short TestCycle_4Year = 4;     // test in four years
        public const short TestCycle_8Year = 8;     // test in eight years
        //sonst-getaan
        public const ushort OtherSteps_None = 0;
        /// <summary>
        /// Flag bits for follow-up steps; 0 means none were taken.
        /// </summary>
        public const ushort OtherSteps_WrittenReportOfDefects = 1;  // schriftl. Bericht
        public const ushort OtherSteps_WrittenIncidentReport = 2;   // schriftl. Meldung
        public const ushort OtherSteps_WrittenSignsOrder = 4;       // schriftl. Beschilderungsanordnung/Auflage
        public const ushort OtherSteps_NetworkCorrection = 8;       // Netzkorrektur
        //Sonderfunktionen
        public const byte SpecialFunction_None = 0;
        /// <summary>
        /// Byte-sized flags; a hydrant used for venting and flushing stores 1 | 4 = 5.
        /// </summary>
        public const byte SpecialFunction_Vent = 1;         // Entlüftung
        public const byte SpecialFunction_Private = 2;    // Privathydranten
        public const byte SpecialFunction_Flush = 4;  // Splienleitung
        public const byte SpecialFunction_WaterWithdrawal = 8;  // Wasserentnahmestelle
    }
}
