namespace ZenveRex.NormTests
{
    /// <summary>
    /// Wetter
    /// </summary>
    public enum Weather
    {
        /// <summary>
        /// keine Angabe
        /// </summary>
        None = 0,
        /// <summary>
        /// sonning
        /// </summary>
        Sunny = 1,
        /// <summary>
        /// bewölkt
        /// </summary>
        Cloudy = 2,
        /// <summary>
        /// regnerisch
        /// </summary>
        Rain = 3
    }
}
