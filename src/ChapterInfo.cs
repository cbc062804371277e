/*
 * Holds the display data for one chapter entry: id, title, new and clear flags, chapter number,
 * event banner text, lock state, sort priority and an optional key item type. Everything except
 * the list background texture is fixed at construction. The key item type is stored as nullable
 * and read through two properties.
 */
using System;
using UnityEngine;

[Serializable]
public class ChapterInfo
{
    public ulong ChapterId { get; private set; }
    public string Title { get; private set; }
    public bool IsNew { get; private set; }
    public bool IsClear { get; private set; }
    public int ChapterNumber { get; private set; }
    public string EventBannerText { get; private set; }
    public bool IsLocked { get; private set; }
    public ulong Priority { get; private set; }
    public Texture2D ListBgTexture { get; set; }
    public Items.KeyItemType ChapterKeyType
    {
        // Reading this when the constructor got a null key item type throws
        // InvalidOperationException. ChapterKeyId reads it too, so it fails the same way.
        get { return chapterKeyType.Value; }
    }
    private Items.KeyItemType? chapterKeyType;

    public ulong ChapterKeyId
    {
        get { return (ulong)ChapterKeyType; }
    }

    public ChapterInfo(ulong chapterId, string title, bool isNew, bool isClear, int chapterNumber, string eventBannerText, bool isLocked, ulong priority, Items.KeyItemType? chapterKeyType)
    {
        ChapterId = chapterId;
        Title = title;
        IsNew = isNew;
        IsClear = isClear;
        ChapterNumber = chapterNumber;
        EventBannerText = eventBannerText;
        IsLocked = isLocked;
        Priority = priority;
        this.chapterKeyType = chapterKeyType;
    }
}
