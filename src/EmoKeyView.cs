/*
 * Fills one page of eight stamp keys: stamp IDs on a page run consecutively from one, each key
 * whose ID the player owns and whose sprite is in the atlas is shown and wired to report that ID,
 * and the rest are hidden.
 */
using UnityEngine;
using System;

public class EmoKeyView : MonoBehaviour
{
	public const int NUMBER_OF_STAMPS_PER_PAGE = 8;

	[SerializeField] private EmoKey[] keys;

	/// <param name="pageIndex">ページ番号。0〜</param>
	/// <param name="stampCount">所有しているスタンプ個数。 CollectionContainer から.numberOfCollectedStamp と言った形で取得してください。</param>
	/// <param name="atlas">プレハブの Legacy64 を入れてください</param>
	public void Setup(int pageIndex , ulong stampCount , Action<int> OnSelectStampCallback , Unity2dSpriteAtlas atlas)
	{
		if (atlas == null)
			throw new ArgumentNullException("atlas");

		if (OnSelectStampCallback == null)
			throw new ArgumentNullException("OnSelectStampCallback");

		if (keys.Length != NUMBER_OF_STAMPS_PER_PAGE)
			throw new Exception("keys の数があってない!");

		// このページ番号に入れるスタンプ ID
		var stampIDBegin = pageIndex * NUMBER_OF_STAMPS_PER_PAGE + 1;

		// Page 1 covers IDs 9 to 16; with a stampCount of 10 only the keys for 9 and 10 appear.
		for (var i = 0;  i < 8;  i++)
		{
			var stampNumber = stampIDBegin + i;
			var key = keys[i];
			// The sprite name is the stamp ID as text.
			var spriteName = string.Format("{0}", stampNumber);
			Sprite sprite;

			// 所有している以下のスタンプなら、表示する
			if (stampNumber <= (int)stampCount && atlas.TryGetValue(spriteName , out sprite))
			{
				key.gameObject.SetActive(true);
				// stampNumber is declared inside the loop, so each callback captures its own ID.
				key.Setup(sprite , () => OnSelectStampCallback(stampNumber));
			}
			else
			{
				key.gameObject.SetActive(false);
			}
		}
	}
}
