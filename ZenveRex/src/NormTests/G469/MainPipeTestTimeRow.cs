namespace ZenveRex.NormTests.G469
{
    /// <summary>
    /// One row of the main-pipe test-time table, keyed by diameter and maximum test length, with
    /// the power volume range that belongs to it. The times are in hours.
    /// </summary>
    public class MainPipeTestTimeRow
    {
        public MainPipeTestTimeRow(float diameter, SingleRange maximumTestLength, SingleRange powerVolume, float strengthTest,
            float contractionTime, float leakTesting)
        {
            Diameter = diameter;
            MaximumTestLength = maximumTestLength;
            PowerVolume = powerVolume;
            StrengthTest = strengthTest;
            ContractionTime = contractionTime;
            LeakTesting = leakTesting;
        }

        public float Diameter { get; private set; }

        public SingleRange MaximumTestLength { get; private set; }

        public SingleRange PowerVolume { get; private set; }

        public float StrengthTest { get; private set; }

        public float ContractionTime { get; private set; }

        public float LeakTesting { get; private set; }
    }
}
