using System;

namespace TELTAVIO.Devices
{
	public static class VersionEx
	{
		/// <summary>
		/// Vergleicht zwei Versionen.
		/// </summary>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <returns>-1 wenn v1 &lt; v2
		/// 0 wenn v1 = v2
		/// 1 wenn v1 &gt; v2 oder v2 == null</returns>
		/// <exception cref="ArgumentNullException">Wenn v1 == null</exception>
		public static int Compare(Version v1, Version v2)
		{
			int major1, major2, minor1, minor2, build1, build2, revision1, revision2;
			if (v1 == null)
				throw new ArgumentNullException("version");
			if (v2 == null)
				return 1;

			major1 = v1.Major;
			minor1 = v1.Minor;
			build1 = v1.Build;
			revision1 = v1.Revision;
			major2 = v2.Major;
			minor2 = v2.Minor;
			build2 = v2.Build;
			revision2 = v2.Revision;

			if (major1 < 0)
				major1 = 0;

			if (major2 < 0)
				major2 = 0;

			if (minor1 < 0)
				minor1 = 0;

			if (minor2 < 0)
				minor2 = 0;

			if (revision1 < 0)
				revision1 = 0;

			if (revision2 < 0)
				revision2 = 0;

			if (build1 < 0)
				build1 = 0;

			if (build2 < 0)
				build2 = 0;

			// Components are compared in order major, minor, build, revision; the first difference
			// decides.
			if (major1 != major2)
			{
				if (major1 > major2)
					return 1;
				else
					return -1;
			}

			if (minor1 != minor2)
			{
				if (minor1 > minor2)
					return 1;
				else
					return -1;
			}

			if (build1 != build2)
			{
				if (build1 > build2)
					return 1;
				else
					return -1;
			}

			if (revision1 != revision2)
			{
				if (revision1 > revision2)
					return 1;
				else
					return -1;
			}

			return 0;
		}
	}
}
