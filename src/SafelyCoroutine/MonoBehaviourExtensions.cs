/*
 * Runs a coroutine through a wrapper that catches exceptions thrown while advancing it. An
 * exception is passed to onException and then ends the coroutine, instead of escaping to Unity.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SafelyCoroutine
{
	public static class MonoBehaviourExtensions
	{
		public static Coroutine StartCoroutineSafely(this MonoBehaviour behaviour, IEnumerator routine, Action<Exception> onException)
		{
			return behaviour.StartCoroutine(CoroutineSafely(routine, onException));
		}

		private static IEnumerator CoroutineSafely(IEnumerator routine, Action<Exception> onException)
		{
			bool hasNext;
			do
			{
				// Only MoveNext is guarded, because C# forbids yield return inside a try block
				// that has a catch clause.
				try
				{
					hasNext = routine.MoveNext();
				}
				catch (Exception ex)
				{
					onException(ex);
					break;
				}
				if (hasNext)
				{
					yield return routine.Current;
				}
			}
			while (hasNext);
		}
	}
}
