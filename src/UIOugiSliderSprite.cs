/*
 * Scales a sprite's width or height to FillAmount times the size it had at Start; 0.5 of 300 gives
 * 150, truncated to int.
 */
using UnityEngine;

public class UIOugiSliderSprite : MonoBehaviour {

	private enum FillAmountTarget {
		Width,
		Height,
	}

	[SerializeField]
	FillAmountTarget fillAmountTarget = FillAmountTarget.Width;
	[SerializeField]
	UISprite sprite = null;

	[SerializeField]
	float fillAmount = 1f;

	float initSize;

	public float FillAmount {
		set {
			// Setting this before Start uses an initSize of 0, giving size 0.
			fillAmount = value;
			UpdateFillAmount ();
		}
		get {
			return fillAmount;
		}
	}

	void Start () {
		SetInitSize ();
	}

	void SetInitSize() {
		switch (fillAmountTarget) {
			case FillAmountTarget.Width :
				initSize = sprite.width;
				break;
			case FillAmountTarget.Height :
				initSize = sprite.height;
				break;
		}
	}

	void UpdateFillAmount () {
		switch (fillAmountTarget) {
			case FillAmountTarget.Width :
				sprite.width = (int)(initSize * fillAmount);
				break;
			case FillAmountTarget.Height :
				sprite.height = (int)(initSize * fillAmount);
				break;
		}
	}
}
