namespace ZenveRex.NormTests.W400_2
{
    /// <summary>
    /// Verlauf der untersuchten Haltung, Richtung: nach unten
    /// </summary>
    public enum LineCourse
    {
        /// <summary>
        /// Linie steigend
        /// </summary>
        LineRising = 0,
        /// <summary>
        /// Linie konstant
        /// </summary>
        LineConstand = 1,
        /// <summary>
        /// Linie fallend
        /// </summary>
        Decreasing = 2,
        /// <summary>
        /// Verlauf der Linie ungewiss 
        /// </summary>
        Uncertain = 3
    }
}
