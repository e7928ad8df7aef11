using UnityEngine;

public class IntroTitle : MonoBehaviour {

	public Spine.Unity.SkeletonGraphic titleGraphic;

	/// <summary>
	/// Skins follow the system language, and every other language uses "en". Ratio is width over
	/// height.
	/// </summary>
	void Start() {
		float screenRatio = (float) Screen.width / (float) Screen.height;

		// 국가 - 한글, 영어, TW (그냥 화면비에 따라 태생자 버전 or 새녀 버전)
		switch(Application.systemLanguage)
		{
		case SystemLanguage.Korean:
			titleGraphic.Skeleton.SetSkin ("kr");
			break;
		case SystemLanguage.ChineseTraditional:
			titleGraphic.Skeleton.SetSkin ("tw");
			break;
		case SystemLanguage.English:
			titleGraphic.Skeleton.SetSkin ("en");
			break;
		default:
			titleGraphic.Skeleton.SetSkin ("en");
			break;
		}


		// 기존 버전 (화면비? LG G3 : LG V30 = 16:9 : 18:9)
		if (screenRatio >= 1.7f) {
			// Ratios of 1.7 or more (16:9 ≈ 1.78, 18:9 = 2.0) play "219". Narrower screens, e.g.
			// 4:3 ≈ 1.33, play "32".
			titleGraphic.AnimationState.SetAnimation (0, "219", true);
		} else {
			titleGraphic.AnimationState.SetAnimation (0, "32", true);
		}
	}
}
