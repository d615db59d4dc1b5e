/*
 * Compares strings ignoring case under the invariant culture, but a null or empty string never
 * matches anything, not even another null or empty string.
 */
using System.Diagnostics.CodeAnalysis;

namespace GalmeRo.Common.Comparers
{
	public class NullableStringComparer : IEqualityComparer<string>
	{
		public bool Equals(string x, string y)
		{
			return !string.IsNullOrEmpty(x) && !string.IsNullOrEmpty(y) && x.Equals(y, StringComparison.InvariantCultureIgnoreCase);
		}

		public int GetHashCode([DisallowNull] string obj) => StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj);
	}
}
