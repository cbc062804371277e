/*
 * Sets a skill effect's four sprites to a normal or highlight style, picks the chain light sprite,
 * and starts or stops a selection animation when the selected flag changes.
 */
using UnityEngine;
using System.Collections;

public class UIOugiEffect : MonoBehaviour {
	const string NORMAL_SPRITE_1_NAME = "battle_effect_specialskill_1";
	const string NORMAL_SPRITE_2_NAME = "battle_effect_specialskill_2";
	const string NORMAL_SPRITE_3_NAME = "battle_effect_specialskill_3";
	const string NORMAL_SPRITE_4_NAME = "battle_effect_specialskill_4";

	const string HILIGHT_SPRITE_1_NAME = "battle_effect_ultimatespecialskill_1";
	const string HILIGHT_SPRITE_2_NAME = "battle_effect_ultimatespecialskill_2";
	const string HILIGHT_SPRITE_3_NAME = "battle_effect_ultimatespecialskill_3";
	const string HILIGHT_SPRITE_4_NAME = "battle_effect_ultimatespecialskill_4";


	[SerializeField]
	UISprite chainLight = null;

	[SerializeField]
	Animation selectdAnim = null;

	[SerializeField]
	UISprite sprite1 = null;
	[SerializeField]
	UISprite sprite2 = null;
	[SerializeField]
	UISprite sprite3 = null;
	[SerializeField]
	UISprite sprite4 = null;

	bool isSelected = false;

	public void SetOugiCount(ulong count){
		// Only a count of exactly 1 uses the first chain sprite; 0 and anything above 1 use the
		// second.
		if (count == 1) {
			chainLight.spriteName = "chain_light_1";
		} else {
			chainLight.spriteName = "chain_light_2";
		}
	}

	/// <summary>
	/// The chain light is hidden in the normal style and shown in the highlight style.
	/// </summary>
	public void SetSprite(bool isNormal = true) {
		if (isNormal) {
			sprite1.spriteName = NORMAL_SPRITE_1_NAME;
			sprite2.spriteName = NORMAL_SPRITE_2_NAME;
			sprite3.spriteName = NORMAL_SPRITE_3_NAME;
			sprite4.spriteName = NORMAL_SPRITE_4_NAME;
			chainLight.gameObject.SetActive(false);
		}
		else {
			sprite1.spriteName = HILIGHT_SPRITE_1_NAME;
			sprite2.spriteName = HILIGHT_SPRITE_2_NAME;
			sprite3.spriteName = HILIGHT_SPRITE_3_NAME;
			sprite4.spriteName = HILIGHT_SPRITE_4_NAME;
			chainLight.gameObject.SetActive(true);
		}
	}


	public bool IsSelected {
		set {
			// Repeated values are ignored. On an inactive object the flag still changes but the
			// animation is left alone, since StartCoroutine cannot run there.
			if(isSelected == value) { return; }

			isSelected = value;
			if(isSelected) {
				if (gameObject.activeSelf) {
					selectdAnim.Play ();
				}
			}
			else {
				if (gameObject.activeSelf) {
					StartCoroutine (_StpoSelectdAnim ());
				}
			}
		}
	}

	/// <summary>
	/// Rewinds, lets one frame pass so the animation is sampled at its start, then stops it,
	/// leaving the first-frame pose.
	/// </summary>
	IEnumerator _StpoSelectdAnim() {
		selectdAnim.Rewind ();
		yield return null;
		selectdAnim.Stop ();
	}
}
