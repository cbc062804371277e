/*
 * Background holder that exposes a SpriteRenderer and a Camera, falling back in Awake to child
 * components when the inspector fields are empty and applying initialTexture if one is set. SwapBG
 * builds a sprite from a texture and replaces the current sprite, destroying the previous Sprite
 * object first.
 */
using UnityEngine;

public class BGRoot : MonoBehaviour
{
    public SpriteRenderer BG
    {
        get
        {
            return bgSprite;
        }
    }

    public Camera Camera
    {
        get
        {
            return bgCamera;
        }
    }

    [SerializeField]
    SpriteRenderer bgSprite;

    [SerializeField]
    Camera bgCamera;

    [SerializeField]
    Texture2D initialTexture;

    private void Awake()
    {
        // 無かったら取る
        if (!bgSprite)
        {
            // GetComponentInChildren searches this GameObject itself before its children.
            bgSprite = GetComponentInChildren<SpriteRenderer>();
        }

        if (!bgCamera)
        {
            bgCamera = GetComponentInChildren<Camera>();
        }

        // 初期配置画像あるなら変えておく
        if (initialTexture)
        {
            SwapBG(initialTexture);
        }
    }

    /// <summary>
    /// 背景画像を変える。
    /// Unity公式のテクニックTexture2DからSpriteに変換してる。
    /// </summary>
    public void SwapBG(Texture2D tex)
    {
        // The rect covers the whole texture and the pivot (0.5, 0.5) is its centre; each call
        // creates a new Sprite.
        Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
        SwapBG(spr);
    }

    /// <summary>
    /// 背景画像を変える
    /// </summary>
    public void SwapBG(Sprite sprite)
    {
        // Destroys only the old Sprite object, not its texture; Unity's Destroy takes effect at
        // the end of the frame.
        UnloadBG();
        BG.sprite = sprite;
    }

    public void UnloadBG()
    {
        if (BG.sprite)
        {
            Destroy(BG.sprite);
        }
    }
}
