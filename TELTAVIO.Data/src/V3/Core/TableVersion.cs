/*
 * Holds a four-part version whose parts only the constructor sets, compares two versions part by
 * part and turns one into four bytes in constructor order.
 */
namespace TELTAVIO.Data.V3.Core
{
    public class TableVersion
    {
        private byte major;
        private byte minor;
        private byte build;
        private byte revision;
        public TableVersion(byte major, byte minor, byte build, byte revision)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
        }
        public byte Major
        {
            get { return major; }
            private set { major = value; }
        }
        public byte Minor
        {
            get { return minor; }
            private set { minor = value; }
        }
        public byte Build
        {
            get { return build; }
            private set { build = value; }
        }
        public byte Revision
        {
            get { return revision; }
            private set { revision = value; }
        }
        public int Compare(TableVersion other)
        {
            int l = Major - other.Major;
            if (l != 0)
            {
                return l;
            }
            l = Minor - other.Minor;
            if (l != 0)
            {
                return l;
            }
            l = Build - other.Build;
            if (l != 0)
            {
                return l;
            }
            l = Revision - other.Revision;
            return l;
        }
        public byte[] ToBytes()
        {
            // The byte order matches the constructor's parameter order, so passing the four bytes
            // back in order rebuilds an equal version.
            var l = new byte[4];
            l[0] = Major;
            l[1] = Minor;
            l[2] = Build;
            l[3] = Revision;
            return l;
        }
    }
}
