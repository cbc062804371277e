/*
 * Sets up the battle tutorial overlay. It shows the flick, special-skill or ultimate-skill guide
 * together with a circle or square mask, and moves them onto the given target positions.
 * targetLocalPosition[0] is read first, so the array needs at least one element.
 */
using UnityEngine;

public class UIDialogTutorialBattle : MonoBehaviour
{
	// -------------------------------------------------- 
	// const

	private const int FLICK_TARGET_COUNT = 4;

	// -------------------------------------------------- 
	// val

	[SerializeField] GameObject flickObj;
	[SerializeField] GameObject specialSkillObj;
	[SerializeField] GameObject ultimateSpecialSkill;

	[SerializeField] GameObject flickParent;
	[SerializeField] GameObject specialSkillParent;
	[SerializeField] GameObject[] ultimateSpecialSkillParent;

	[SerializeField] UITexture maskSquareTexture;
	[SerializeField] UITexture maskCircleTexture;


	// -------------------------------------------------- 
	// func

	public void Setup(Vector3[] targetLocalPosition, TutorialBattleDialogType type)
	{
		// An empty array throws here, before any type is handled.
		Vector3 baseLocalPos = targetLocalPosition[0];
		switch (type)
		{
		case TutorialBattleDialogType.Flick:
			// Flick shows its guide and the circle mask only.
			SetActive(true, false, false, false, true);

			// 複数対象のフリックの場合
			if (targetLocalPosition.Length > 1)
			{
			}

			// 単体対象のフリックの場合
			else
			{
				// The mask and the guide are both centred on the single target.
				maskCircleTexture.transform.localPosition = baseLocalPos;
				flickParent.transform.localPosition = baseLocalPos;
			}
			break;

		case TutorialBattleDialogType.SpecialSkill:
			SetActive(false, true, false, false, true);

			// 複数対象の必殺の場合
			if (targetLocalPosition.Length > 1)
			{
			}

			// 単体対象の必殺の場合
			else
			{
				maskCircleTexture.transform.localPosition = baseLocalPos;
				specialSkillParent.transform.localPosition = baseLocalPos;
			}
			break;

		case TutorialBattleDialogType.UltimateSpecialSkill:
			// Ultimate uses the square mask instead of the circle.
			SetActive(false, false, true, true, false);

			// The square is centred horizontally at x 0 on the target's row.
			var squarePos = new Vector3(0f, baseLocalPos.y, 0f);
			maskSquareTexture.transform.localPosition = squarePos;
			// Multiplies the existing x scale, e.g. 100 becomes 400, so the band widens by
			// FLICK_TARGET_COUNT.
			maskSquareTexture.transform.localScale = new Vector3(maskSquareTexture.transform.localScale.x * FLICK_TARGET_COUNT, maskSquareTexture.transform.localScale.y, maskSquareTexture.transform.localScale.z);

			// Each target needs a matching ultimateSpecialSkillParent entry, or indexing throws.
			for (int i = 0; i < targetLocalPosition.Length; i++)
			{
				ultimateSpecialSkillParent[i].transform.localPosition = targetLocalPosition[i];
			}
			break;
		}
	}

	private void SetActive(bool isFlick, bool isSpecialSkill, bool isUltimateSpecialSkill, bool isMaskSquareTexture, bool isMaskCircleTexture)
	{
		flickObj.SetActive(isFlick);
		specialSkillObj.SetActive(isSpecialSkill);
		ultimateSpecialSkill.SetActive(isUltimateSpecialSkill);

		maskSquareTexture.gameObject.SetActive(isMaskSquareTexture);
		maskCircleTexture.gameObject.SetActive(isMaskCircleTexture);
	}
}
