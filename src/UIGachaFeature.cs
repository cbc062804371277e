/*
 * Shows one feature image of a gacha: Setup places a spinner over the texture and asks the static
 * loader for the image, and the spinner is replaced once the image arrives.
 */
using System;
using UnityEngine;

public class UIGachaFeature : MonoBehaviour
{
	[SerializeField]
	private UITexture featureTexture;

	[SerializeField]
	private GameObject spinnerPrefab;

	public static Action<ulong, ulong, Action<Texture2D>> loadFeatureTexture;

	void Awake()
	{
	}


	public void Setup(ulong gachaId, ulong featureId)
	{
		// With no loader set, neither spinner nor image appears.
		if (null == UIGachaFeature.loadFeatureTexture)
		{
			return;
		}

		var spinnerObj = NGUITools.AddChild(this.featureTexture.gameObject, this.spinnerPrefab);
		UIGachaFeature.loadFeatureTexture(gachaId, featureId, (featureTexture) =>
		{
			// Skips a cell destroyed before loading finished.
			if (!this)
			{
				return;
			}
			UnityEngine.Object.Destroy(spinnerObj);

			this.featureTexture.mainTexture = featureTexture;
		});
	}
}
