/*
 * Shows a floating number or label built from per-letter sprites. Run picks the text and sprite
 * set from point and valueType, fills the letters and starts _Run, which lays them out, plays each
 * letter's tweens in turn, holds, fades out and deactivates the object. Init runs lazily on the
 * first Run and caches each letter's tweens and sprite. IsRunning is true from the start of _Run
 * until the fade ends or the object is disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UINumericBalloon : MonoBehaviour {
	const int DAMAGE_TWEEN_GROUP = 0;
	const int RECOVERY_TWEEN_GROUP = 1;

	const float POSITION_CORRECTION = 200;

	const int LARGE_SPRITE_BOUNDARY = 5000;
	const int COUNTER_STOP = 999999;

	const int MISS_PADDING = 0;
	const float DEFAULT_PADDING = -4;
	const float LARGE_PADDING = -8;

	[SerializeField]
	bool isRunning = false;
	[SerializeField]
	GameObject[] letters = null;

	ulong unitID;
	Vector3 fromPosition;
	/// <summary>
	/// Random offset chosen per Run and added by the FromPosition setter; Run sets it before
	/// FromPosition so the new offset applies.
	/// </summary>
	Vector3 randomPosition;

	float padding = DEFAULT_PADDING;
	bool isInited = false;

	#region Animation parameters
	TweenPosition[] tweensDamage;
	TweenPosition[] tweensRecovery;
	TweenScale[] tweensScale;
	UISprite[] sprites;
	public UITable table;
	public UIWidget alphaWidget;

	public float playDelayInterval = 0.1f;
	public float duration = 0.1f;
	public float alphaDuration = 0.4f;
	public float showTime = 0.2f;
	#endregion

	public bool IsRunning {
		get { return isRunning; }
	}

	public ulong UnitID {
		get { return unitID; } 
	}

	public Vector3 FromPosition {
		set {
			fromPosition = value + randomPosition;
			transform.position = fromPosition;
		}
		get { return fromPosition; }
	}

	public void Run (ulong unitID, Vector3 fromPosition, ulong point, float delay, ulong valueType) {
		if(!isInited) { Init (); }

		randomPosition = new Vector3 (
			Random.Range (-0.08f, 0.08f), 
			Random.Range (-0.1f, 0.15f)
		);

		this.unitID = unitID;
		FromPosition = fromPosition;
		// Caps at 999999, six letters. Points from 5000 up use the large sprite set and tighter
		// padding, -8 instead of -4.
		if (point > COUNTER_STOP) { point = COUNTER_STOP; }
		if (point < LARGE_SPRITE_BOUNDARY) {
			padding = DEFAULT_PADDING;
		}
		else {
			padding =  LARGE_PADDING;
		}

		string pointString = string.Empty;
		Dictionary<char, string> dict;
		// valueType is a bit set checked in this order: 0 shows "miss", bit 1 damage digits
		// (critical when bit 16 is also set), bit 2 recovery digits, bit 32 the "w" label; bit 4
		// or anything else returns without showing. So 3 is treated as damage, and 12345 with 17
		// gives large critical digits.
		if (valueType == 0) {
			pointString = "miss";
			dict = UINumericBalloonDic.labelDict;
			padding = MISS_PADDING;
		}
		else if ((valueType & 1) == 1) {
			pointString = point.ToString ();

			if ((valueType & 16) == 16) {
				if (point < LARGE_SPRITE_BOUNDARY) {
					dict = UINumericBalloonDic.criticalSmallSpriteNameDict;
				} else {
					dict = UINumericBalloonDic.criticalSpriteNameDict;
				}
			} else {
				if (point < LARGE_SPRITE_BOUNDARY) {
					dict = UINumericBalloonDic.damageSmallSpriteNameDict;
				} else {
					dict = UINumericBalloonDic.damageSpriteNameDict;
				}
			}
		}
		else if ((valueType & 2) == 2) {
			pointString = point.ToString ();
			if (point < LARGE_SPRITE_BOUNDARY) {
				dict = UINumericBalloonDic.recoverySmallSpriteNameDict;
			} else {
				dict = UINumericBalloonDic.recoverySpriteNameDict;
			}
		} 
		else if ((valueType & 32) == 32) {
			pointString = "w";
			if (point < LARGE_SPRITE_BOUNDARY) {
				dict = UINumericBalloonDic.labelDict;
			}
			else {
				dict = UINumericBalloonDic.labelDict;
			}
		}
		else if ((valueType & 4) == 4) {
			return;
		}
		else {
			return;
		}

		int length = pointString.Length;
		// letters needs at least as many entries as the text has characters. Extra letters are
		// hidden, and shown ones start at alpha 0 until their turn.
		for (int i = 0; i < letters.Length; i++) {
			if(i >= length) {
				sprites[i].enabled = false;
			}
			else {
				UISprite sprite = sprites [i];
				var spriteName = dict [pointString[i]];

				//set damage sprite
				sprite.spriteName = spriteName;
				sprite.MakePixelPerfect ();
				SetSprite (sprite, 0);
			}
		}
		gameObject.SetActive (true);
		StartCoroutine (_Run(delay, length, valueType));
	}

	void Init () {
		tweensDamage = new TweenPosition[letters.Length];
		tweensRecovery = new TweenPosition[letters.Length];
		tweensScale = new TweenScale[letters.Length];
		sprites = new UISprite[letters.Length];
		for (int i = 0; i < letters.Length; i++) {
			var letter = letters[i];

			var tweens = letter.GetComponents<TweenPosition>();
			var list = new List<TweenPosition>(tweens);

			//set damage tween
			tweensDamage[i] = list.Find (d => d.tweenGroup == DAMAGE_TWEEN_GROUP);
			tweensDamage [i].duration = duration;

			//set recovery tween
			tweensRecovery[i] = list.Find (d => d.tweenGroup == RECOVERY_TWEEN_GROUP);
			tweensRecovery [i].duration = duration;

			//set scale tween
			tweensScale[i] = letter.GetComponent<TweenScale> ();
			tweensScale [i].duration = duration;

			sprites [i] = letter.GetComponent<UISprite> ();
		}
		isInited = true;
	}

	IEnumerator _Run(float delay, int len, ulong valueType) {
		isRunning = true;

		table.padding.x = padding;

		// The table is repositioned after the padding change, and one more frame passes so the
		// laid-out local positions can be read below.
		yield return new WaitForSeconds (0.3f);
		table.Reposition ();

		yield return null;


		for (int i = 0; i < len; i++) {
			var tweenDamage = tweensDamage [i];

			// Damage letters slide in from 200 units left of their laid-out x; recovery tweens
			// keep x unchanged.
			tweenDamage.from.x = tweenDamage.transform.localPosition.x - POSITION_CORRECTION;
			tweenDamage.to.x = tweenDamage.transform.localPosition.x;

			var tweenRecovery = tweensRecovery [i];
			tweenRecovery.from.x = tweenRecovery.transform.localPosition.x;
			tweenRecovery.to.x = tweenRecovery.transform.localPosition.x;
		}


		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}

		alphaWidget.alpha = 1f;

		// Only a valueType of exactly 2 uses the recovery animation; every other shown type uses
		// damage.
		if (valueType == 2) {
			yield return StartCoroutine (Recovery (len));
		} 
		else {
			yield return StartCoroutine (Damage (len));
		}


		yield return new WaitForSeconds (showTime);


		// Alpha falls by 1/alphaDuration per second: 0.4 gives 2.5 per second, so the fade lasts
		// 0.4 s.
		float step = 1f / alphaDuration;
		while (alphaWidget.alpha > 0) {
			alphaWidget.alpha -= step * Time.deltaTime;
			yield return null;
		}


		isRunning = false;
		gameObject.SetActive (false);
	}

	IEnumerator Recovery (int stringLength) {
		for (int i = 0; i <= stringLength - 1; i++) {
			SetSprite (sprites [i], 1f);

			tweensRecovery [i].ResetToBeginning ();
			tweensRecovery [i].PlayForward ();

			yield return new WaitForSeconds (playDelayInterval);
		}
	}
	IEnumerator Damage(int stringLength) {


		for (int i = 0; i <= stringLength - 1; i++) {
			SetSprite (sprites [i], 1f);
			
			tweensDamage [i].ResetToBeginning ();
			tweensDamage [i].PlayForward ();

			tweensScale [i].ResetToBeginning ();
			tweensScale [i].PlayForward ();
			yield return new WaitForSeconds (playDelayInterval);
		}
	}

	void SetSprite(UISprite sprite, float alpha) {
		sprite.enabled = true;
		sprite.alpha = alpha;
	}


	/// <summary>
	/// Disabling mid-animation stops it and leaves the balloon invisible and not running.
	/// </summary>
	void OnDisable () {
		StopAllCoroutines ();
		alphaWidget.alpha = 0f;
		isRunning = false;
	}
}
