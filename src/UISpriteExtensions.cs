/*
 * Animates a UISprite's fillAmount toward a clamped target, taking 0.8 seconds when filling up and
 * 0.3 seconds when draining. A separate helper sets a sprite name only when the atlas contains
 * that sprite.
 */
using System.Collections;
using UnityEngine;

internal static class UISpriteExtensions
{
	public static void StartFillAmountAnime(this UISprite sprite, float toFillAmount)
	{
		sprite.StopAllCoroutines();
		toFillAmount = Mathf.Clamp01(toFillAmount);
		if (sprite.fillAmount != toFillAmount)
		{
			// Coroutines cannot run on an inactive GameObject, so an inactive sprite gets the
			// target value directly.
			if (((Component)sprite).gameObject.activeInHierarchy)
			{
				sprite.StartCoroutine(_StartFillAmountAnime(sprite, toFillAmount, (toFillAmount > sprite.fillAmount) ? 0.8f : 0.3f));
			}
			else
			{
				sprite.fillAmount = toFillAmount;
			}
		}
	}

	private static IEnumerator _StartFillAmountAnime(UISprite sprite, float toFillAmount, float second)
	{
		// Step is a rate per second: going from 0.2 up to 1.0 over 0.8 seconds gives 1.0 per
		// second. Each branch stops at the target and snaps to it instead of overshooting.
		float step = Mathf.Abs((sprite.fillAmount - toFillAmount) / second);
		float nowFillAmount = sprite.fillAmount;
		if (toFillAmount >= sprite.fillAmount)
		{
			while (nowFillAmount < toFillAmount)
			{
				nowFillAmount += step * Time.deltaTime;
				if (nowFillAmount >= toFillAmount)
				{
					sprite.fillAmount = toFillAmount;
					yield break;
				}
				sprite.fillAmount = nowFillAmount;
				yield return null;
			}
			yield break;
		}
		while (nowFillAmount > toFillAmount)
		{
			nowFillAmount -= step * Time.deltaTime;
			if (nowFillAmount <= toFillAmount)
			{
				sprite.fillAmount = toFillAmount;
				yield break;
			}
			sprite.fillAmount = nowFillAmount;
			yield return null;
		}
	}

	public static void SetSpriteIfExist(this UISprite sprite, string spriteName)
	{
		// If the atlas lacks the sprite, spriteName is set to null rather than keeping the old
		// sprite.
		if (sprite.atlas.GetSprite(spriteName) != null)
		{
			sprite.spriteName = spriteName;
		}
		else
		{
			sprite.spriteName = null;
		}
	}
}
