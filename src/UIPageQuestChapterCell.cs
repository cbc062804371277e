/*
 * One cell in the chapter list. Setup stores the chapter ID and the selection callback, formats
 * the title from the chapter number and name, and sets the new/clear badges. If the chapter has a
 * list background texture, it uses that in place of the default sprite. OnClick sends the stored
 * ID to the callback, if one is set.
 */
using UnityEngine;
using System;

public class UIPageQuestChapterCell : MonoBehaviour
{
    //  章のテクスチャ
    [SerializeField]
    private UITexture bgTexture;

    [SerializeField]
    private UISprite defaultBgSprite;

    [SerializeField]
    private UISprite dummyBgSprite;

    //  章の名前
    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UISprite progressNew;

    [SerializeField]
    private UISprite progressClear;

    //  この章のID
    [SerializeField]
    private ulong chapterID;

    //  onClickが呼ばれた時に、章選択で何をするかのコールバック
    private Action<ulong> onSelectCallback;

    //  章情報とコールバックを指定して、セルの情報をUIDに反映させます。
    public void Setup(ChapterInfo info, Action<ulong> onSelectCallback)
    {
        chapterID = info.ChapterId;
        titleLabel.text = Localization.Format("DIC_QUEST_CHAPTER_LIST_CELL_TITLE_FORMAT2", info.ChapterNumber, info.Title);
        progressNew.gameObject.SetActive(info.IsNew);
        // Unlike the event cell, the clear badge here does not depend on the new flag, so both
        // badges can show at once.
        progressClear.gameObject.SetActive(info.IsClear);
        this.onSelectCallback = onSelectCallback;

        bgTexture.gameObject.SetActive(false);
        if (info.ListBgTexture != null)
        {
            bgTexture.gameObject.SetActive(true);
            defaultBgSprite.gameObject.SetActive(false);

			// The dummy sprite and the texture widget take the texture's size, as in the event
			// cell.
			dummyBgSprite.width = info.ListBgTexture.width;
			dummyBgSprite.height = info.ListBgTexture.height;

			bgTexture.width = info.ListBgTexture.width;
			bgTexture.height = info.ListBgTexture.height;
			bgTexture.mainTexture = info.ListBgTexture;
		}
    }

    //  クリックされた時の反応
    private void OnClick()
    {
        // Clicks that come before Setup are ignored.
        if (onSelectCallback != null)
        {
            onSelectCallback(chapterID);
        }
    }
}
