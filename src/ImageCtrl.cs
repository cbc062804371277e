/*
 * Turns game content ids into asset bundle keys and asset names, loads the bundle through
 * Main.Res.Bundle and returns textures through callbacks. Most public loaders only choose a key
 * and a name, from fixed strings, formatted ids or NameHelper and StampCategories lookups, and
 * then share LoadImageFromAssetBundle. The cutin loader also reads a face position text asset from
 * the same bundle. The evolution loader takes several textures from one bundle before unloading
 * it.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 画像を読み込むpage
/// 出力は割と色々あるし、キャラ、ガチャ、バナー、スキルなど用途が色々あるので単にImageCtrlとする
/// </summary>
public class ImageCtrl : BasePageCtrl
{
    public void LoadCharacterCutinImage(ulong characterId, Action<Texture2D, Vector2> callback)
    {
        //キャラクター画像情報だけ受け取るimage assetbundle
        var bundleKey = string.Format("character_cutin_{0}", characterId);
        //キャラクター画像情報だけ取るimage assetbundle内の画像のアセット名
        var imageAssetName = bundleKey;
        //キャラクター位置情報を受け取るinfo assetbundle
        var infoTextAssetName = string.Format("character_cutin_info_{0}", characterId);
        // The texture and the position text both come from the one character_cutin bundle; if that
        // bundle is not loaded, the callback still runs, with a null texture and a zero position.
        Main.Res.Bundle.Load(bundleKey, bundle => {
            if (!bundle)
            {
                callback(null, new Vector2(0,0));
                return;
            }
    
            // A missing image gives a null texture, but the callback still gets the parsed
            // position, so callers must check the texture themselves.
            var cutinImage = bundle.Load(imageAssetName, typeof(Texture2D)) as Texture2D;

            var cutinInfoAsset = bundle.Load(infoTextAssetName, typeof(TextAsset)) as TextAsset;

            Vector2 characterCutinFaceImageTopLeftPos = GetCharacterCutinFacePositionFromTopLeft(cutinInfoAsset);

            callback(cutinImage, characterCutinFaceImageTopLeftPos);
        });
    }
    /// <summary>
    /// Reads the text as two space-separated numbers, x then y; for example "120 45" gives (120,
    /// 45). A null asset, any count of parts other than two (such as "1 2 3"), or a part that is
    /// not a float in the current culture's format all give (0, 0). A real zero position therefore
    /// looks the same as a failure.
    /// </summary>
    private static Vector2 GetCharacterCutinFacePositionFromTopLeft(TextAsset cutinInfoAsset)
    {
        if (cutinInfoAsset == null)
        {
            return new Vector2(0, 0);
        }

        var characterCutinPositionString = cutinInfoAsset.text.Split(' ');

        if (characterCutinPositionString ==null || characterCutinPositionString.Length != 2)
        {
            return new Vector2(0, 0);
        }

        float x, y;
        if (!float.TryParse(characterCutinPositionString[0], out x) || !float.TryParse(characterCutinPositionString[1], out y))
        {
            return new Vector2(0, 0);
        }
        return new Vector2(x, y);
    }

    /// <summary>
    /// Uses the same bundle as LoadCharacterCutinImage but takes the ultimate image asset instead
    /// of the normal cutin image.
    /// </summary>
    public void LoadCharacterCutinUltimaBreak(ulong characterId, Action<Texture2D> callback)
    {
        //キャラクター画像情報だけ受け取るimage assetbundle
        var bundleKey = string.Format("character_cutin_{0}", characterId);
        //アルティメット用のキャラクター画像情報だけ取るimage assetbundle内の画像のアセット名
        var imageAssetName = string.Format("character_cutin_ultimate_{0}", characterId);

        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadCharacterThumbnailImage(ulong characterId, Action<Texture2D> callback)
    {
        var bundleKey = "character_thumbnails";
        var imageAssetName = string.Format("character_thumbnail_{0}", characterId);

        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadEquipmentImage(ulong equipmentId, Action<Texture2D> callback)
    {
        // The equipment image name also serves as the bundle key, so each equipment image gets its
        // own bundle.
        var bundleKey = NameHelper.GetEquipmentImageAssetName(equipmentId);
        var imageAssetName = bundleKey;

        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadEquipmentThumbnailImage(ulong equipmentId, Action<Texture2D> callback)
    {
        var bundleKey = "equipment_thumbnails";
        var imageAssetName = NameHelper.GetEquipmentThumbnailAssetName(equipmentId);

        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadGachaHeaderButtonImage(ulong gachaId, Action<Texture2D> callback)
    {
        // All three gacha loaders share the per-gacha bundle and differ only in asset name; a
        // feature image appends featureId, so 3 gives gacha_feature_3.
        var bundleKey = NameHelper.GetGachaBundleKey(gachaId);
        var imageAssetName = "gacha_header_button";

        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadGachaBannerImage(ulong gachaId, Action<Texture2D> callback)
    {
        var bundleKey = NameHelper.GetGachaBundleKey(gachaId);
        var imageAssetName = "gacha_banner";
        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadGachaFeatureImage(ulong gachaId, ulong featureId, Action<Texture2D> callback)
    {
        var bundleKey = NameHelper.GetGachaBundleKey(gachaId);
        var imageAssetName = "gacha_feature_" + featureId;
        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadPromotionPresentHeaderButtonImage(ulong promotionId, Action<Texture2D> callback)
    {
        var bundleKey = NameHelper.GetPromotionPresentBundleKey(promotionId);
        var imageAssetName = "promotion_present_header_button";

        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadPromotionPresentBannerImage(ulong promotionId, Action<Texture2D> callback)
    {
        var bundleKey = NameHelper.GetPromotionPresentBundleKey(promotionId);
        var imageAssetName = "promotion_present_banner";

        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadTutoriaDownloadImage(Action<Texture2D> callback)
    {
        var bundleKey = "bg_chapter_1010";
        var imageAssetName = "bg_chapter_1010";

        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadChapterBgImageWithChapterId(ulong chapterId, Action<Texture2D> callback)
    {
        // Maps the chapter to its background id, so chapters that share a background load the same
        // bundle.
        var chapter = Main.Model.Quest.GetChapter(chapterId);

        var bgId = chapter.Background();
               
        LoadChapterBgImageWithBgId(bgId, callback);
    }
    public void LoadChapterBgImageWithBgId(ulong bgId, Action<Texture2D> callback)
    {
        var bundleKey = NameHelper.GetChapterBgBundleKey(bgId);
        var imageAssetName = bundleKey;
        
        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }
    
    public void LoadItemThumbnailImage(ulong itemId, Action<Texture2D> callback)
    {
        var bundleKey = "item_thumbnails";
        var imageAssetName = NameHelper.GetItemThumbnailAssetName(itemId);
        LoadImageFromAssetBundle(bundleKey, imageAssetName, callback);
    }

    public void LoadChatStampPresentThumbnailImage(ulong chatStampCategoryId, Action<Texture2D> callback)
    {
        // The stamp category picks the bundle, and every category's thumbnail is loaded under the
        // same asset name.
        var bundleKey = StampCategories.GetAssetBundleFileName(chatStampCategoryId);
        var assetName = "icon";

        LoadImageFromAssetBundle(bundleKey, assetName, callback);
    }

    public void LoadEvolutionAnimationItems(ulong[] itemIds, Action<Texture2D[]> callback)
    {
        var bundleKey = "evolution_items";
        // Like the other loaders, a missing bundle still calls back, here with all entries null.
        Main.Res.Bundle.Load(bundleKey, bundle =>
        {
            if (!bundle)
            {
                callback(new Texture2D[itemIds.Length]);
                return;
            }

            // Textures stay in the same order as itemIds, with null for any asset that is absent
            // or not a Texture2D; Unload is called only after every texture has been taken, and
            // before the callback runs.
            var items = itemIds.Select(id => bundle.Load(NameHelper.GetEvolutionAnimationItemAssetName(id)) as Texture2D).ToArray();
            Main.Res.Bundle.Unload(bundleKey);
            callback(items);
        });
    }

    /// <summary>
    /// A null or empty asset name calls back with null without asking for the bundle. Otherwise a
    /// missing bundle, a missing asset or a non-Texture2D asset each calls back with null, so any
    /// non-null result is a live texture.
    /// </summary>
    private void LoadImageFromAssetBundle(string bundleKey, string assetName, Action<Texture2D> callback)
    {
        if (string.IsNullOrEmpty(assetName))
        {
            callback(null);
            return;
        }

        Main.Res.Bundle.Load(bundleKey, bundle => {
            if (!bundle)
            {
                callback(null);
                return;
            }

            var texture = bundle.Load(assetName) as Texture2D;
            if (!texture)
            {
                callback(null);
                return;
            }

            callback(texture);
        });
    }
}
