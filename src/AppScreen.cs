using UnityEngine;

public class AppScreen {
	private const int StandaloneWidth = 1334;
	private const int StandaloneHeight = 750;

	public static readonly bool IsLandscape = false;

	public static void Init() {
#if UNITY_STANDALONE_OSX || UNITY_STANDALONE_WIN
		Screen.SetResolution(StandaloneWidth, StandaloneHeight, false);
#endif
	}

	private static void SetResolutionForStandalone() {
		Screen.SetResolution(StandaloneWidth, StandaloneHeight, false);
    }

	public static Vector3? _localScaleForUiContentWithinHeaderAndFooter = null;

	public static Vector3 LocalScaleForUiContentWithinHeaderAndFooter() {
		if(IsLandscape == true) {
			return Vector3.one;
		}
		if(_localScaleForUiContentWithinHeaderAndFooter.HasValue == true) {
			return _localScaleForUiContentWithinHeaderAndFooter.Value;
		}

		//	[ 相似図形の幅の比 : height_default/screen.height ]
		//	 * height_default/screen.height (=k)

		//	[ 相似図形の面積の比 : k^2 ]
		//	 * 横幅は height_default/screen.height * screen.width

		//	[ 変形後の内容部分高さ h1 ]
		//	 * 内容部分のDefaultの高さ h0 * k(= 0.7692...) = h1

		//	[ 縮小率 s ]
		//	 ヘッダー＆フッター下げ量 d = height_default - 内容部分Defaultの高さ h0
		//	 縮小率 s = (height_default - d)/(height_default - h0)
		
		float scaleRate = ContentScaleCalculator.Calculate(Screen.width, Screen.height, 
			232f, 
			639f, 1136f);

		_localScaleForUiContentWithinHeaderAndFooter = Vector3.one*scaleRate;
		return _localScaleForUiContentWithinHeaderAndFooter.Value;
	}

	public static class ContentScaleCalculator {
		public static float Calculate(float screenWidth, float screenHeight, float designNonContentHeight, 
			float designScreenWidth, float designScreenHeight) {

			float k = designScreenHeight/screenHeight;
			float fakeScreenWidth = screenWidth*k;
			float defaultProp = fakeScreenWidth/designScreenWidth;
			float nonContentHeight = designNonContentHeight*defaultProp;
			float h1 = designScreenHeight - nonContentHeight;
			float h0 = designScreenHeight - designNonContentHeight;
			return h1/h0;
		}
	}
}
