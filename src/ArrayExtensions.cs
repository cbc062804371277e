/*
 * Null-safe helpers for plain arrays. A null or empty array gives false or default(T) instead of
 * throwing, and each search scans by index from the front.
 */
using System;

public static class ArrayExtensions
{
	public static bool EXContains<T>(this T[] array, T obj)
	{
		// A null obj returns false even when the array holds null elements, because the match is
		// made with obj.Equals.
		if (array == null || array.Length <= 0 || obj == null)
		{
			return false;
		}
		int i = 0;
		int num = array.Length;
		while (i < num)
		{
			if (obj.Equals(array[i]))
			{
				return true;
			}
			i++;
		}
		return false;
	}

	public static T EXLast<T>(this T[] array)
	{
		if (array == null || array.Length <= 0)
		{
			return default(T);
		}
		return array[array.Length - 1];
	}

	public static T EXFirstOrDefault<T>(this T[] array, Func<T, bool> predicate = null)
	{
		if (array == null || array.Length <= 0)
		{
			return default(T);
		}
		if (predicate == null)
		{
			return array[0];
		}
		int i = 0;
		int num = array.Length;
		while (i < num)
		{
			T val = array[i];
			// With a predicate, null elements are skipped before the predicate runs. With no
			// predicate, array[0] is returned even when it is null.
			if (val != null && predicate(val))
			{
				return val;
			}
			i++;
		}
		return default(T);
	}
}
