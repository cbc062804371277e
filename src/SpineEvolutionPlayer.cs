/*
 * Plays the evolution Spine animation on its own layer, with a dedicated camera created in Awake
 * and enabled only once setup completes. SetupAndPlay registers a sound-effect event handler, then
 * waits for the base setup to supply the skeleton. OnSetup then builds custom attachments for the
 * character cut-in and the item textures, and the animation named after the clamped rarity plays.
 * The attachments are reapplied every frame through onUpdate rather than set once.
 */
using System;
using UnityEngine;
using System.Linq;

public class SpineEvolutionPlayer : SpineBasePlayer
{
    
    private const int STAR_MIN = 2;
    
    
    private const int STAR_MAX = 7;

    private const int ELEM_MAX = 6;

    private const string CUT_IN_SLOT_NAME_1 = "character_cutin";
    private const string CUT_IN_SLOT_NAME_2 = "character_cutin2";

    private ulong[] evolutionItemIds;

    private Camera animationCamera;

    // 毎フレーム行われるtextureの上書き処理
    private Action onUpdate;

    private static readonly ulong[] EVOLUTION_ITEM_IDS_IN_SPINE = new ulong[]{ 1, 2, 3, 4, 5, 11, 12, 13, 14, 15, 21, 22, 23, 24, 25, 40 };

    private void Awake()
    {
        // The camera's culling mask has only this layer's bit set, so it draws just this
        // animation, and it stays off until playback begins.
        gameObject.layer = LayerType.EvolutionAnimation.GetIndex();

        //アニメーションを表示するカメラの作成
        animationCamera = SpineUtility.CreateSpineAnimationCamera(1 << LayerType.EvolutionAnimation.GetIndex(),transform);
        animationCamera.enabled = false;
    }

    private void Update()
    {
        onUpdate?.Invoke();
    }

    // 再生時に行われる前処理
    private void OnSetup(Texture characterCutinTexture, Texture[] itemTextures, SkeletonAnimation spine)
    {
        // Every custom material uses the skeleton shader so the attachments render like the rest
        // of the Spine object.
        var shader = Shader.Find("Spine/Skeleton");

        var characterCutinMaterial = new Material(shader);
        characterCutinMaterial.name = "characterCutinMaterial";
        characterCutinMaterial.mainTexture = characterCutinTexture;
        var cutInAttachment = SpineUtility.CreateCustomAttachment(CUT_IN_SLOT_NAME_1, characterCutinMaterial, 0.01f);

        var cutInSlot = spine.skeleton.FindSlot(SpineEvolutionPlayer.CUT_IN_SLOT_NAME_1);
        // Both cut-in slots start fully transparent and share one attachment.
        cutInSlot.A = 0f;
        var cutInSlot2 = spine.skeleton.FindSlot(SpineEvolutionPlayer.CUT_IN_SLOT_NAME_2);
        cutInSlot2.A = 0f;

        var itemSlots = new Spine.Slot[ELEM_MAX];
        // Finds the item slots named evolution_item_01 to evolution_item_06.
        for (int i = 0; i < SpineEvolutionPlayer.ELEM_MAX; ++i )
        {
            var slotName = $"evolution_item_{i + 1:D2}";
            itemSlots[i] = spine.skeleton.FindSlot(slotName);
        }

        // itemCount is captured and incremented inside the Select, which ToArray runs at once. The
        // material names therefore follow texture order: 01, 02, and so on.
        int itemCount = 1;
        var itemAttachments = itemTextures.Select(texture =>
        {
            var resourceName = $"evolution_item_{itemCount++:D2}";
            var itemMaterial = new Material(shader);
            itemMaterial.name = resourceName;
            itemMaterial.mainTexture = texture;

            return SpineUtility.CreateCustomAttachment(resourceName, itemMaterial, 0.01f);
        }).ToArray();

        // Runs from Update every frame after setup, reassigning the cut-in and item attachments to
        // their slots.
        onUpdate = () =>
        {
            cutInSlot.Attachment = cutInAttachment;
            cutInSlot2.Attachment = cutInAttachment;
            for (int i = 0; i < ELEM_MAX && itemAttachments.Length > 0; ++i)
            {
                // With fewer textures than slots, the textures repeat: for 2 textures, slots 0 to
                // 5 get 0,1,0,1,0,1. If there are no textures, the item slots are left as they are.
                itemSlots[i].Attachment = itemAttachments[i % itemAttachments.Length];
            }
        };
    }

    public void SetupAndPlay(Texture cutInTexture, int rarityStarCount, Texture[] itemTextures, Action<bool> finishCallback)
    {
        SpineUtils.EventListener eventListener = gameObject.AddComponent<SpineUtils.EventListener>();
        eventListener.AddListener("play_se", delegate (Spine.AnimationState animationState, int trackIndex, Spine.Event e)
        {
            // The event's string payload is parsed as a sound id; a non-numeric value throws
            // FormatException.
            AudioPlayer.GetInstance().PlaySE(ulong.Parse(e.String));
        });

        Setup(gameObject, (spine) =>
        {
            OnSetup(cutInTexture, itemTextures, spine);

            animationCamera.enabled = true;
            // Rarity is clamped to 2..7 before the animation is named: rarity 9 plays star7, and
            // rarity 1 plays star2.
            rarityStarCount = Mathf.Clamp(rarityStarCount, STAR_MIN, STAR_MAX);
            Play($"star{rarityStarCount}", finishCallback);
        });
    }

    private string GetEvolutionItemRegionName(ulong evolutionItemId)
    {
        if (EVOLUTION_ITEM_IDS_IN_SPINE.Contains(evolutionItemId))
        {
            return $"evolution_item_{evolutionItemId:D4}";
        }
        return null;
    }
}
