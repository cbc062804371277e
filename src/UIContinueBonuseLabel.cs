using UnityEngine;

/// <summary>
/// コンティニューボーナスの詳細を表すラベルコンポーネント
/// </summary>
public class UIContinueBonuseLabel : MonoBehaviour
{
	/// <summary>
	/// ステータス名のラベル
	/// </summary>
	[SerializeField]
	UILabel titleLabel = null;

	/// <summary>
	/// 現在値表示のラベル
	/// </summary>
	[SerializeField]
	UILabel statusLabel = null;

	/// <summary>
	/// 左の矢印
	/// </summary>
	[SerializeField]
	UISprite arrowSpriteL = null;

	/// <summary>
	/// 右の矢印
	/// </summary>
	[SerializeField]
	UISprite arrowSpriteR = null;

	/// <summary>
	/// 矢印のアニメ
	/// </summary>
	[SerializeField]
	Animation anime = null;

	/// <summary>
	/// ハイライトしていない時のテキストカラー
	/// </summary>
	private static readonly Color NormalTextColor = Color.white;

	/// <summary>
	/// ハイライトしている時のテキストカラー
	/// </summary>
	private static readonly Color HilightTextColor = Color.yellow;

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="title">タイトル</param>
	/// <param name="status">表示する文字列</param>
	/// <param name="isHilight">ハイライトするかどうか</param>
	public void Setup(string title, string status, bool isHilight)
	{
		titleLabel.text = title;
		statusLabel.text = status;
		// Both labels always share one colour: yellow when highlighted, white otherwise.
		if (isHilight)
		{
			titleLabel.color = HilightTextColor;
			statusLabel.color = HilightTextColor;
		}
		else
		{
			titleLabel.color = NormalTextColor;
			statusLabel.color = NormalTextColor;
		}
	}

	/// <summary>
	/// アニメーションでハイライトさせたいときの処理
	/// </summary>
	public void StartHilightAnime()
	{
		//矢印を表示
		arrowSpriteL.gameObject.SetActive(true);
		arrowSpriteR.gameObject.SetActive(true);

		//再生開始
		anime.Play("ContinueBonuseLabelHilightAnime");
	}

	/// <summary>
	/// ハイライトのアニメーションを停止する
	/// </summary>
	public void StopHilightAnime()
	{
		//矢印を非表示
		arrowSpriteL.gameObject.SetActive(false);
		arrowSpriteR.gameObject.SetActive(false);
		//停止
		anime.Stop();
	}
}
