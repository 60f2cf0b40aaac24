/*
 * Holds one row of a test-time table for a given pipe diameter: a range of maximum test lengths
 * and three float values. All of them are set once in the constructor and are read-only afterward.
 */
using SK.UserMessage;

namespace ZenveRex.NormTests.G469
{
    public class HouseConnectionTestTimeRow
    {
        public HouseConnectionTestTimeRow(float diameter, SingleRange maximumTestLength, float strengthTest, float contractionTime,
            float leakTesting)
        {
            Diameter = diameter;
            MaximumTestLength = maximumTestLength;
            StrengthTest = strengthTest;
            ContractionTime = contractionTime;
            LeakTesting = leakTesting;
        }

        public float Diameter { get; private set; }

        public SingleRange MaximumTestLength { get; private set; }
        public float StrengthTest { get; private set; }

        public float ContractionTime { get; private set; }

        public float LeakTesting { get; private set; }
    }
}
