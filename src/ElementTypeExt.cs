/*
 * Maps each element to a battle icon sprite name and to special-skill and ultimabreak USM video
 * file names and full file paths, and also encodes element advantage rules. File paths are built
 * by joining a per-kind directory under PathUtil.CacheDataPath with the mapped file name. Lookups
 * for values missing from a table fall back to an empty string: sprite names return it directly,
 * and file names use the Unknown entry.
 */
using System.Collections.Generic;
using System.IO;

public static class ElementTypeExt
{
    /// <summary>
    /// Unknown has its own "none" icon here, while in both USM tables Unknown maps to an empty file
    /// name.
    /// </summary>
    private static readonly Dictionary<ElementType, string> BattleElementSpriteNameMap = new Dictionary<ElementType, string>
    {
        { ElementType.Unknown, "icon_battle_element_none" },
        { ElementType.Fire, "icon_battle_element_fire" },   // 火
        { ElementType.Water, "icon_battle_element_water" }, // 水
        { ElementType.Wood, "icon_battle_element_wind" },   // 木
        { ElementType.Light, "icon_battle_element_light" }, // 光
        { ElementType.Dark, "icon_battle_element_dark" }    // 闇
    };

    /// <summary>
    /// File numbers run from Fire = 1 to Dark = 5. The empty Unknown entry also serves as the
    /// fallback for any element not listed.
    /// </summary>
    private static readonly Dictionary<ElementType, string> SpecialSkillBackgroundUSMFileNameMap = new Dictionary<ElementType, string>
    {
        { ElementType.Unknown, string.Empty },
        { ElementType.Fire, "special_skill_background_1.usm" },    // 火
        { ElementType.Water, "special_skill_background_2.usm" },   // 水
        { ElementType.Wood, "special_skill_background_3.usm" },    // 木
        { ElementType.Light, "special_skill_background_4.usm" },   // 光
        { ElementType.Dark, "special_skill_background_5.usm" },    // 闇
    };

    private static readonly Dictionary<ElementType, string> UltimabreakUSMFileNameMap = new Dictionary<ElementType, string>
    {
        { ElementType.Unknown, string.Empty },
        { ElementType.Fire, "ultimabreak_1.usm" },          // 火
        { ElementType.Water, "ultimabreak_2.usm" },         // 水
        { ElementType.Wood, "ultimabreak_3.usm" },          // 木
        { ElementType.Light, "ultimabreak_4.usm" },         // 光
        { ElementType.Dark, "ultimabreak_5.usm" },          // 闇
    };

    /// <summary>
    /// Both directories are resolved once, during static initialization, giving
    /// &lt;cache&gt;/special_skill/usm and &lt;cache&gt;/ultimabreak/usm.
    /// </summary>
    private static readonly string SPECIAL_SKILL_USM_DIR_PATH = Path.Combine(Path.Combine(PathUtil.CacheDataPath, "special_skill"), "usm");

    private static readonly string ULTIMABREAK_USM_DIR_PATH = Path.Combine(Path.Combine(PathUtil.CacheDataPath, "ultimabreak"), "usm");

    public static string BattleSpriteName(this ElementType elementType)
    {
        string spriteName;

        if (BattleElementSpriteNameMap.TryGetValue(elementType, out spriteName))
        {
            return spriteName;
        }

        return string.Empty;
    }

    public static string SpecialSkillBackgroundUSMFileName(this ElementType elementType)
    {
        string fileName;

        if (SpecialSkillBackgroundUSMFileNameMap.TryGetValue(elementType, out fileName))
        {
            return fileName;
        }

        // Indexing Unknown directly cannot throw because Unknown is always in the table, so this
        // returns an empty string.
        return SpecialSkillBackgroundUSMFileNameMap[ElementType.Unknown];
    }

    public static string SpecialSkillBackgroundUSMFilePath(this ElementType elementType)
    {
        // For example, Fire gives <cache>/special_skill/usm/special_skill_background_1.usm. For
        // Unknown the file name is empty, so Path.Combine returns just the directory path.
        return Path.Combine(SPECIAL_SKILL_USM_DIR_PATH, SpecialSkillBackgroundUSMFileName(elementType));
    }

    public static string UltimabreakUSMFileName(this ElementType elementType)
    {
        string fileName;

        if (UltimabreakUSMFileNameMap.TryGetValue(elementType, out fileName))
        {
            return fileName;
        }

        return UltimabreakUSMFileNameMap[ElementType.Unknown];
    }

    public static string UltimabreakUSMFilePath(this ElementType elementType)
    {
        return Path.Combine(ULTIMABREAK_USM_DIR_PATH, UltimabreakUSMFileName(elementType));
    }

    // targetElement がattackElementに対して有利であるかチェック
    public static bool Regist(this ElementType targetElement, ElementType attackElement)
    {
        // Fire resists Wood, Water resists Fire and Wood resists Water. Light and Dark each resist
        // only their own element. Unknown and any other value return false.
        switch (targetElement)
        {
            case ElementType.Fire: return attackElement == ElementType.Wood;
            case ElementType.Water: return attackElement == ElementType.Fire;
            case ElementType.Wood: return attackElement == ElementType.Water;
            case ElementType.Light: return attackElement == ElementType.Light;
            case ElementType.Dark: return attackElement == ElementType.Dark;
        }
        return false;
    }

    // targetElement がattackElementに対して不利であるかチェック
    public static bool IsWeakTo(this ElementType targetElement, ElementType attackElement)
    {
        // This is the mirror of Regist for the triangle: Fire is weak to Water, Water to Wood and
        // Wood to Fire, so Regist(Fire, Wood) and IsWeakTo(Wood, Fire) are both true. Light and
        // Dark are weak to each other.
        switch (targetElement)
        {
            case ElementType.Fire: return attackElement == ElementType.Water;
            case ElementType.Water: return attackElement == ElementType.Wood;
            case ElementType.Wood: return attackElement == ElementType.Fire;
            case ElementType.Light: return attackElement == ElementType.Dark;
            case ElementType.Dark: return attackElement == ElementType.Light;
        }
        return false;
    }
}
