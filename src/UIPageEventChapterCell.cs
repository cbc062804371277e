/*
 * One cell in the event chapter list. Setup fills in the title, the new/clear badges, the event
 * period banner and the lock overlay, then starts fetching the banner texture. When a non-null
 * texture arrives, it replaces the default background and the title label, and the dummy sprite
 * and texture widget are sized to it. OnClick passes the cell itself to the callback, so the
 * receiver can read its info.
 */
using System;
using UnityEngine;


public class UIPageEventChapterCell : MonoBehaviour
{
    //  名前表示
    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UISprite isNewSprite;

    [SerializeField]
    private UISprite isClearSprite;

    [SerializeField]
    private UITexture bgTexture;

    [SerializeField]
    private UISprite defaultBgSprite;

    [SerializeField]
    private UISprite dummyBgSprite;

    [SerializeField]
    private UILabel periodLabel;

    [SerializeField]
    private UISprite eventPeriod;

    //  ロック
    [SerializeField]
    private UISprite lockedSprite;

    /// <summary>
    /// Called with this cell as its argument; it is invoked without a null check, so Setup must run
    /// before a click.
    /// </summary>
    private Action<UIPageEventChapterCell> onClick;

    public ChapterInfo info { get; private set; }

    public void Setup(string staticDataUrl, ChapterInfo info, Action<UIPageEventChapterCell> onClick)
    {
        this.onClick = onClick;
        this.info = info;

        this.titleLabel.text = info.Title;

        this.isNewSprite.gameObject.SetActive(info.IsNew);
        // The new badge takes priority: a chapter that is both new and cleared shows only the new
        // badge.
        this.isClearSprite.gameObject.SetActive(!info.IsNew && info.IsClear);
        
        // イベント中のものはラベルや画像表示と、期間表示を変更する
        if (info.EventBannerText == null)
        {
            this.eventPeriod.gameObject.SetActive(false);
        }
        else
        {
            // A non-null banner text marks an event chapter and is shown in the period label; null
            // hides the period area.
            this.eventPeriod.gameObject.SetActive(true);
            this.periodLabel.text = info.EventBannerText;
        }

        //  ロック状態の見た目の反映
        this.lockedSprite.gameObject.SetActive(info.IsLocked);

        // Hidden until the fetch returns a texture; a null texture leaves the default background
        // and the title label showing.
        this.bgTexture.gameObject.SetActive(false);

        //  バナーテクスチャの取得
        Downloader.FetchEventListTexture(this.gameObject, staticDataUrl, info.ChapterId,
                (texture) =>
                {
                    if (texture != null)
                    {
                        //  バナーを変更する
                        this.bgTexture.gameObject.SetActive(true);

                        this.titleLabel.gameObject.SetActive(false);
                        this.defaultBgSprite.gameObject.SetActive(false);
                        
                        // The dummy sprite and the texture widget both take the texture's size,
                        // for example 512×128.
                        this.dummyBgSprite.width = texture.width;
                        this.dummyBgSprite.height = texture.height;
                        
                        this.bgTexture.width = texture.width;
                        this.bgTexture.height = texture.height;
                        this.bgTexture.mainTexture = texture;
                    }
                });
    }

    private void OnClick()
    {
        this.onClick(this);
    }
}
