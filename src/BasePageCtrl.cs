/*
 * Abstract base for page controllers. It receives the MainCtrl reference through LoadAsyncUnit and
 * provides the OnActive, OnChange and OnDeactive hooks that subclasses override, calling the base
 * to keep isActive and the cleanup. It also loads equipment, character and item thumbnails: each
 * request checks a cache for its kind, reports null on a miss, then starts a coroutine that waits
 * on that kind's busy flag, so only one Main.Image request per kind runs at a time. The result is
 * cached and passed to the caller. OnDeactive stops the tracked load coroutines and clears the
 * equipment and character caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ページコントローラ用ベースクラス
/// </summary>
public abstract class BasePageCtrl : MonoBehaviour
{
    /// <summary>
    /// メインコントローラ参照を取得する
    /// </summary>
    protected MainCtrl Main
    {
        get;
        private set;
    }

    /// <summary>
    /// アクティブ状態か
    /// </summary>
    protected bool isActive
    {
        get;
        private set;
    }

    /// <summary>
    /// メインコントローラ参照をセットします
    /// </summary>
    /// <param name="mainCtrl">メインコントローラ</param>
    public void LoadAsyncUnit(MainCtrl mainCtrl)
    {
        // Must be called before any thumbnail or stamp load, since those dereference Main.Image.
        Main = mainCtrl;
    }

    /// <summary>
    /// アクティブ時に呼ばれるステート処理
    /// </summary>
    /// <param name="oldCtrl">１つ前の処理したもの</param>
    /// <param name="pageEvent">渡したいデータ</param>
    public virtual void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
    {
        // Set back to false by OnDeactive.
        isActive = true;
    }

    /// <summary>
    /// 変更したときに呼ばれるステート処理
    /// </summary>
    /// <param name="oldCtrl">１つ前の処理したもの</param>
    /// <param name="newCtrl">次に表示するもの</param>
    public virtual void OnChange(System.Type oldCtrl, System.Type newCtrl)
    {

    }

    /// <summary>
    /// 非アクティブ時に呼ばれるステート処理
    /// </summary>
    /// <param name="newCtrl">次に表示するもの</param>
    public virtual void OnDeactive(System.Type newCtrl)
    {
        // The lists hold the inner load coroutines. The equipment and character flags are reset
        // afterwards so later loads do not wait on a request whose coroutine was stopped.
        isActive = false;
        // 実行中のサムネロード関連の処理を全部止める
        StopCoroutines(equipThumbnailLoadCoroutines);
        StopCoroutines(charaThumbnailLoadCoroutines);
        StopCoroutines(itemThumbnailLoadCoroutines);

        // サムネ破棄
        equipThumbnailCache.Clear();
        isEquipThumbnailLoadStarted = false;

        charaThumbnailCache.Clear();
        isCharaThumbnailLoadStarted = false;
    }

    /// <summary>
    /// 装備画像のロードハンドラ。
    /// すでにキャッシュがあればそれを返す。
    /// </summary>
    protected void EquipThumbnailLoadHandler(ulong equipmentId, Action<ulong,Texture2D> textureSetAction)
    {
        StartCoroutine(_EquipThumbnailLoadHandler(equipmentId, textureSetAction));
    }

    /// <summary>
    /// キャラ画像のロードハンドラ。
    /// すでにキャッシュがあればそれを返す。
    /// </summary>
    protected void CharaThumbnailLoadHandler(ulong characterId, Action<ulong, Texture2D> textureSetAction)
    {
        StartCoroutine(_CharaThumbnailLoadHandler(characterId, textureSetAction));
    }
    
    /// <summary>
    /// アイテム画像のロードハンドラ。
    /// </summary>
    protected void ItemThumbnailLoadHandler(ulong itemId, Action<ulong, Texture2D> textureSetAction)
    {
        StartCoroutine(_ItemThumbnailLoadHandler(itemId, textureSetAction));
    }

    /// <summary>
    /// アイテム画像のロードハンドラonload(id)を排除
    /// </summary>
    protected void ItemThumbnailLoadHandler(ulong itemId, Action<Texture2D> textureSetAction)
    {
        // Adapter that drops the id argument for callers that only need the texture.
        ItemThumbnailLoadHandler(itemId, (_itemId, handler) => textureSetAction(handler));
    }

    /// <summary>
    /// チャットスタンプAPI用画像ロード
    /// </summary>
    protected void LoadChatStampPresentThumbnailImage(ulong chatStampCategoryId, Action<ulong, Texture2D> onLoad)
    {
        // Passes straight through to Main.Image, with no cache and no coroutine tracking, and adds
        // the category id to the callback.
        Main.Image.LoadChatStampPresentThumbnailImage(chatStampCategoryId, (Texture2D texture) =>
        {
            onLoad(chatStampCategoryId, texture);
        });
    }
    // 装備サムネ読み込み
    private IEnumerator _EquipThumbnailLoadHandler(ulong equipmentId, Action<ulong, Texture2D> textureSetAction)
    {
        Texture2D thumbnai;
        // StartCoroutine runs up to the first yield at once, so a cache hit calls textureSetAction
        // before EquipThumbnailLoadHandler returns.
        if (equipThumbnailCache.TryGetValue(equipmentId, out thumbnai))
        {
            textureSetAction(equipmentId, thumbnai);
            yield break;
        }

        // On a miss the caller first gets null, then the texture later, so textureSetAction can
        // run twice for one request.
        textureSetAction(equipmentId, null);

        // Tracked so OnDeactive can stop it. The coroutine ends once the image request has been
        // issued, so the texture may arrive after this wrapper has removed it from the list.
        Coroutine co = StartCoroutine(StartEquipThumbnailLoad(equipmentId, textureSetAction));
        equipThumbnailLoadCoroutines.Add(co);

        // ロード完了まで待つ
        yield return co;

        // 完了したら実行リストから削除
        equipThumbnailLoadCoroutines.Remove(co);
    }

    /// <summary>
    /// 装備サムネロードを開始する
    /// </summary>
    private IEnumerator StartEquipThumbnailLoad(ulong equipmentId, Action<ulong, Texture2D> textureSetAction)
    {
        // 他の読み込み処理が実行中なら終わるまで待つ
        while (isEquipThumbnailLoadStarted)
        {
            // Checks once per frame until the current request for this kind calls back.
            yield return null;
        }

        // 他の処理が走らないようにフラグ
        isEquipThumbnailLoadStarted = true;

        Texture2D thumbnai;
        // Checked again after the wait. For example, two requests for id 5 in the same frame: the
        // first loads it, the second waits, then finds it cached, so only one image request is
        // made.
        if (equipThumbnailCache.TryGetValue(equipmentId, out thumbnai))
        {
            // 他の処理がキャッシュしてたので返す
            isEquipThumbnailLoadStarted = false;
            textureSetAction(equipmentId, thumbnai);
            yield break;
        }

        Main.Image.LoadEquipmentThumbnailImage(equipmentId, (Texture2D texture) => {

            // The flag is cleared only inside the loader callback, which keeps equipment requests
            // running one after another.
            isEquipThumbnailLoadStarted = false;

            // Guard against Add throwing if the same id was cached in the meantime.
            if (!equipThumbnailCache.ContainsKey(equipmentId))
            {
                // キャッシュする
                equipThumbnailCache.Add(equipmentId, texture);
            }

            // 欲しがってるところにコールバック
            textureSetAction(equipmentId, texture);
        });
    }

    // キャラサムネ読み込み
    private IEnumerator _CharaThumbnailLoadHandler(ulong characterId, Action<ulong, Texture2D> textureSetAction)
    {
        // Same cache-first flow as the equipment handler, using the character cache, flag and
        // coroutine list.
        Texture2D thumbnai;
        if (charaThumbnailCache.TryGetValue(characterId, out thumbnai))
        {
            textureSetAction(characterId, thumbnai);
            yield break;
        }

        textureSetAction(characterId, null);

        Coroutine co = StartCoroutine(StartCharaThumbnailLoad(characterId, textureSetAction));
        charaThumbnailLoadCoroutines.Add(co);

        // ロード完了まで待つ
        yield return co;

        // 完了したら実行リストから削除
        charaThumbnailLoadCoroutines.Remove(co);
    }

    /// <summary>
    /// キャラサムネロードを開始する
    /// </summary>
    private IEnumerator StartCharaThumbnailLoad(ulong characterId, Action<ulong, Texture2D> textureSetAction)
    {
        // 他の読み込み処理が実行中なら終わるまで待つ
        while (isCharaThumbnailLoadStarted)
        {
            yield return null;
        }

        // 他の処理が走らないようにフラグ
        isCharaThumbnailLoadStarted = true;

        Texture2D thumbnai;
        // Checked again after the wait, in case a queued request for the same character filled the
        // cache.
        if (charaThumbnailCache.TryGetValue(characterId, out thumbnai))
        {
            // 他の処理がキャッシュしてたので返す
            isCharaThumbnailLoadStarted = false;
            textureSetAction(characterId, thumbnai);
            yield break;
        }

        // The character flag stays set until this callback runs.
        Main.Image.LoadCharacterThumbnailImage(characterId, (Texture2D texture) => {

            isCharaThumbnailLoadStarted = false;

            if (!charaThumbnailCache.ContainsKey(characterId))
            {
                // キャッシュする
                charaThumbnailCache.Add(characterId, texture);
            }

            // 欲しがってるところにコールバック
            textureSetAction(characterId, texture);
        });
    }

    // アイテムサムネ読み込み
    private IEnumerator _ItemThumbnailLoadHandler(ulong itemId, Action<ulong, Texture2D> textureSetAction)
    {
        Texture2D thumbnai;
        // Same flow again for items, with their own cache, flag and coroutine list.
        if (itemThumbnailCache.TryGetValue(itemId, out thumbnai))
        {
            textureSetAction(itemId, thumbnai);
            yield break;
        }

        textureSetAction(itemId, null);

        Coroutine co = StartCoroutine(StartItemThumbnailLoad(itemId, textureSetAction));
        itemThumbnailLoadCoroutines.Add(co);

        // ロード完了まで待つ
        yield return co;

        // 完了したら実行リストから削除
        itemThumbnailLoadCoroutines.Remove(co);
    }

    /// <summary>
    /// アイテムサムネロードを開始する
    /// </summary>
    private IEnumerator StartItemThumbnailLoad(ulong itemId, Action<ulong, Texture2D> textureSetAction)
    {
        // 他の読み込み処理が実行中なら終わるまで待つ
        while (isItemThumbnailLoadStarted)
        {
            yield return null;
        }

        // 他の処理が走らないようにフラグ
        isItemThumbnailLoadStarted = true;

        Texture2D thumbnai;
        // Checked again after the wait, as in the other two loaders.
        if (itemThumbnailCache.TryGetValue(itemId, out thumbnai))
        {
            // 他の処理がキャッシュしてたので返す
            isItemThumbnailLoadStarted = false;
            textureSetAction(itemId, thumbnai);
            yield break;
        }

        // The item flag stays set until this callback runs.
        Main.Image.LoadItemThumbnailImage(itemId, (Texture2D texture) => {

            isItemThumbnailLoadStarted = false;

            if (!itemThumbnailCache.ContainsKey(itemId))
            {
                // キャッシュする
                itemThumbnailCache.Add(itemId, texture);
            }

            // 欲しがってるところにコールバック
            textureSetAction(itemId, texture);
        });
    }

    // 装備サムネ関連
    bool isEquipThumbnailLoadStarted = false;
    /// <summary>
    /// Keyed by equipment id; cleared in OnDeactive.
    /// </summary>
    Dictionary<ulong, Texture2D> equipThumbnailCache = new Dictionary<ulong, Texture2D>();
    List<Coroutine> equipThumbnailLoadCoroutines = new List<Coroutine>();

    // キャラサムネ関連
    bool isCharaThumbnailLoadStarted = false;
    Dictionary<ulong, Texture2D> charaThumbnailCache = new Dictionary<ulong, Texture2D>();
    List<Coroutine> charaThumbnailLoadCoroutines = new List<Coroutine>();

    // アイテムサムネ関連
    bool isItemThumbnailLoadStarted = false;
    /// <summary>
    /// Unlike the other two caches, OnDeactive does not clear this one, so item textures are kept
    /// across deactivation.
    /// </summary>
    Dictionary<ulong, Texture2D> itemThumbnailCache = new Dictionary<ulong, Texture2D>();
    List<Coroutine> itemThumbnailLoadCoroutines = new List<Coroutine>();

    /// <summary>
    /// コルーチンのリストを全て停止する
    /// </summary>
    private void StopCoroutines(List<Coroutine> coroutines)
    {
        // A null list is ignored, null entries are skipped, and the list is emptied afterwards.
        if (coroutines == null)
        {
            return;
        }

        for (int loop = 0; loop < coroutines.Count; loop++)
        {
            if (coroutines[loop] != null)
            {
                StopCoroutine(coroutines[loop]);
            }
        }

        coroutines.Clear();
    }
}
