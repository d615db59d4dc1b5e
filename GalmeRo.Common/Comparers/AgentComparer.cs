/*
 * Treats two agents as equal when they are the same reference or share both Id and Key; a null on
 * either side is never equal.
 */
using System.Diagnostics.CodeAnalysis;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.Comparers
{
	public class AgentComparer : IEqualityComparer<Agent>
	{
		public bool Equals(Agent x, Agent y)
		{
			if (x == null || y == null)
			{
				return false;
			}

			return object.ReferenceEquals(x, y) || (x.Id == y.Id && x.Key == y.Key);
		}

		public int GetHashCode([DisallowNull] Agent obj)
		{
			// Combines the Id and Key hashes, the same two fields that equality compares.
			return obj.Id.GetHashCode() ^ obj.Key.GetHashCode();
		}
	}
}
