namespace ZenveRex.NormTests.G469
{
    /// <summary>
    /// Art der Hauptleitungstrassendichtheitsprüfung
    /// </summary>
    public enum G469TestType
    {
        /// <summary>
        /// Dichtheitsprüfung von Abwasserleitungen und -kanälen - Hauptleitungstrasse
        /// </summary>
        MainPipe = 0,
        /// <summary>
        /// Dichtheitsprüfung von Abwasserleitungen und -kanälen - Anschlussleitung
        /// </summary>
        HouseConnection = 1
    }
}
