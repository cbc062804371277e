/*
 * Animates a UILabel's number from start to end over a duration. StartCount shows the start value
 * at once, and when the values differ, a coroutine advances a Counter each frame and writes the
 * interpolated value. The exact end value is written last. Trim resizes a label to its printed
 * text.
 */
using System;
using System.Collections;
using UnityEngine;

public static class UILabelExtensions
{
	public class Counter
	{
		private ulong start;

		private ulong end;

		public long amount;

		public float step;

		private float now;

		private float duration;

		private float elapsed;

		public ulong End => end;

		public ulong Now => (ulong)((long)start + (long)(step * elapsed));

		public Counter(ulong start, ulong end, float duration)
		{
			this.start = start;
			this.end = end;
			this.duration = duration;
			elapsed = 0f;
			// The unsigned subtraction wraps, and the cast to long yields the signed difference.
			// For example, start 10 and end 5 give amount -5, and over 2 seconds step is -2.5 per
			// second.
			amount = (long)(end - start);
			step = (float)amount / duration;
		}

		public bool Next(float deltaTime)
		{
			elapsed += deltaTime;
			// Returns false once elapsed reaches duration, which ends the coroutine loop.
			return elapsed < duration;
		}

		public bool NeedCount()
		{
			return start != end;
		}
	}

	public static void StartCount(this UILabel label, ulong start, ulong end, float duration, Func<ulong, string> valueFormatter = null)
	{
		SetLabelText(label, start, valueFormatter);
		Counter counter = new Counter(start, end, duration);
		if (counter.NeedCount())
		{
			label.StartCoroutine(_StartCount(label, counter, valueFormatter));
		}
	}

	private static IEnumerator _StartCount(UILabel label, Counter counter, Func<ulong, string> valueFormatter)
	{
		// The first frame is skipped, so counting starts with the next frame's deltaTime. The
		// final write sets End exactly, because Now truncates and the last frame can stop short of
		// it.
		yield return null;
		while (counter.Next(Time.deltaTime))
		{
			SetLabelText(label, counter.Now, valueFormatter);
			yield return null;
		}
		SetLabelText(label, counter.End, valueFormatter);
	}

	public static void Trim(this UILabel label, int maxWidth = 0, int maxHeight = 0)
	{
		// The label is first stretched to the given box, or to the screen when either bound is
		// zero or less. It is then shrunk to printedSize as measured at that size.
		if (maxWidth > 0 && maxHeight > 0)
		{
			label.width = maxWidth;
			label.height = maxHeight;
		}
		else
		{
			label.width = Screen.width;
			label.height = Screen.height;
		}
		label.width = (int)label.printedSize.x;
		label.height = (int)label.printedSize.y;
	}

	private static void SetLabelText(this UILabel label, ulong value, Func<ulong, string> valueFormatter)
	{
		label.text = ((valueFormatter == null) ? value.ToString() : valueFormatter(value));
	}
}
