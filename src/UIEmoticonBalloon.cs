/*
 * Balloon that shows a player's emoticon texture at its native pixel size.
 */
using UnityEngine;
using System;

[Serializable]
public class UIEmoticonBalloon : UIBalloon{

	[SerializeField]
	UITexture texture = null;
	[SerializeField]
	UIWidget beakWidget = null;
	[SerializeField]
	UIWidget frameWidget = null;
	
	public void Setup(ulong playerID, Texture2D tex){
		PlayerID = playerID;
		texture.mainTexture = tex;
		texture.MakePixelPerfect ();

		// Each Setup raises currentDepthAddition by 3 and adds it to the three widgets' depths,
		// keeping their relative order.
		currentDepthAddition += 3;
		depthAddition = currentDepthAddition;
		frameWidget.depth += depthAddition;
		beakWidget.depth += depthAddition;
		texture.depth += depthAddition;
	}


	public override void OnDisable () {
		base.OnDisable ();
	}


}
