/*
 * Animates a UIProgressBar through a chain of segments, running one coroutine per ProgressBarArg.
 * When a segment ends, onGaugeUpEnd receives its index and the next segment starts, until the last
 * one is done. Every start or stop calls StopAllCoroutines on the bar, which cancels any coroutine
 * running on that component.
 */
using System;
using System.Collections;
using UnityEngine;

internal static class UIProgressBarExtensions
{
	public static void StartAnimation(this UIProgressBar progressBar, float _startVal, float _endVal, float _durationSecond, Action<int> onGaugeUpEnd = null)
	{
		ProgressBarArg[] args = new ProgressBarArg[1]
		{
			new ProgressBarArg
			{
				startVal = _startVal,
				endVal = _endVal,
				durationSecond = _durationSecond
			}
		};
		StartAnimation(progressBar, args, onGaugeUpEnd);
	}

	public static void StartAnimation(this UIProgressBar progressBar, ProgressBarArg[] args, Action<int> onGaugeUpEnd = null)
	{
		int index = 0;
		StartAnimationLoop(progressBar, args, index, onGaugeUpEnd);
	}

	public static void StopAnimation(this UIProgressBar progressBar, ProgressBarArg[] args)
	{
		progressBar.StopAllCoroutines();
		// Jumps straight to the last segment's endVal; onGaugeUpEnd is not called for any skipped
		// segment.
		progressBar.value = args[args.Length - 1].endVal;
	}

	private static void StartAnimationLoop(UIProgressBar progressBar, ProgressBarArg[] args, int index, Action<int> onGaugeUpEnd)
	{
		progressBar.StopAllCoroutines();
		progressBar.StartCoroutine(_StartAnimationLoop(progressBar, args, index, delegate(int _index)
		{
			if (onGaugeUpEnd != null)
			{
				onGaugeUpEnd(_index);
			}
			_index++;
			// The chain continues while the next index is still in range. With three segments,
			// finishing index 2 makes _index 3, and the chain ends.
			if (args.Length - 1 >= _index)
			{
				StartAnimationLoop(progressBar, args, _index, onGaugeUpEnd);
			}
		}));
	}

	private static IEnumerator _StartAnimationLoop(UIProgressBar progressBar, ProgressBarArg[] args, int index, Action<int> callback)
	{
		// Step is a rate per second: startVal 0.2 and endVal 0.8 over 2 seconds give 0.3, which is
		// scaled by each frame's deltaTime. The moving value is written back into
		// args[index].startVal, so a run changes the array.
		float step = (args[index].endVal - args[index].startVal) / args[index].durationSecond;
		while ((step >= 0f && args[index].startVal < args[index].endVal) || (step < 0f && args[index].startVal > args[index].endVal))
		{
			args[index].startVal += step * Time.deltaTime;
			progressBar.value = args[index].startVal;
			yield return null;
		}
		// The bar snaps to endVal because the last frame can overshoot it.
		progressBar.value = args[index].endVal;
		callback(index);
	}
}
