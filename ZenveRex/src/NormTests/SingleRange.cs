/*
 * Models a float interval whose two ends can each be inclusive or exclusive. The display converter
 * and any range check read the same four values. Bounds are fixed at construction.
 */
namespace ZenveRex.NormTests
{
    public class SingleRange
    {
        /// <summary>
        /// The two-value form makes both bounds inclusive.
        /// </summary>
        public SingleRange(float begin, float end)
        {
            Begin = begin;
            BeginEqual = true;
            End = end;
            EndEqual = true;
        }
        public SingleRange(float begin, bool beginEqual, float end, bool endEqual)
        {
            
            Begin = begin;
            BeginEqual = beginEqual;
            End = end;
            EndEqual = endEqual;
        }

        public float Begin { get; private set; }
        public bool BeginEqual { get; private set; }
        public float End { get; private set; }
        public bool EndEqual { get; private set; }

        public bool IsInRange(float value)
        {
            // Each combination of inclusive flags picks its own comparison. For Begin 1 and End 3,
            // the value 3 passes when End is inclusive and fails when it is exclusive.
            if (BeginEqual && EndEqual) return ((value >= Begin) && (value <= End));
            if (BeginEqual == false && EndEqual == true) return ((value > Begin) && (value <= End));
            if (BeginEqual && EndEqual == false) return ((value >= Begin) && (value < End));
            return ((value > Begin) && (value < End));
        }
    }
}
