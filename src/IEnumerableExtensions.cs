/*
 * Returns the source reversed only when needReverse is true. LINQ Reverse is deferred, so nothing
 * is buffered until the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;

public static class IEnumerableExtensions
{
	public static IEnumerable<T> ReverseIf<T>(this IEnumerable<T> source, bool needReverse)
	{
		IEnumerable<T> result;
		if (needReverse)
		{
			IEnumerable<T> enumerable = source.Reverse();
			result = enumerable;
		}
		else
		{
			result = source;
		}
		return result;
	}
}
