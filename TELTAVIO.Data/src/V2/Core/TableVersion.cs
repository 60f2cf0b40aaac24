/*
 * An immutable four-part version number of a data table, one byte per part. Compare orders two
 * versions part by part, and ToBytes returns the parts in the order the constructor takes them.
 */
using System;

namespace TELTAVIO.Data.V2.Core
{
    /// <summary>
    /// Versionsnummer für eine Datentabelle
    /// </summary>
    public class TableVersion
    {
        #region Constructors

        public TableVersion(byte major, byte minor, byte build, byte revision)
        {
            Major    = major;
            Minor    = minor;
            Build    = build;
            Revision = revision;
        }

        #endregion

        #region Properties

        private byte pMajor;
        public byte Major
        {
            get { return pMajor; }
            private set { pMajor = value; }
        }
        private byte pMinor;
        public byte Minor
        {
            get { return pMinor; }
            private set { pMinor = value; }
        }
        private byte pBuild;
        public byte Build
        {
            get { return pBuild; }
            private set { pBuild = value; }
        }
        private byte pRevision;
        public byte Revision
        {
            get { return pRevision; }
            private set { pRevision = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Vergleicht die Version mit einer anderen.
        /// </summary>
        public int Compare(TableVersion other)
        {
            int result = this.Major - other.Major;
            if (result != 0)
                return result;

            result = this.Minor - other.Minor;
            if (result != 0)
                return result;

            result = this.Build - other.Build;
            if (result != 0)
                return result;

            result = this.Revision - other.Revision;
            return result;
        }
        /// <summary>
        /// Liefert die enthaltenen Werte in der vorgegebenen Reihenfolge.
        /// </summary>
        public byte[] ToBytes()
        {
            // The order is Major, Minor, Build, Revision, so new TableVersion(b[0], b[1], b[2],
            // b[3]) rebuilds the same version.
            return new byte[] {
                Major,
                Minor,
                Build,
                Revision
            };
        }

        #endregion
    }
}
