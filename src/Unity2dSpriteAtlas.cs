/*
 * Keeps a serialized sprite list and, when enabled, indexes it by sprite name for lookups;
 * context-menu commands reorder the list.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Unity2dSpriteAtlas : ScriptableObject
{
    [SerializeField]
    private List<Sprite> Sprites;

    private Dictionary<string, Sprite> SpritesByName;

    [ContextMenu("Sort by name")]
    void SortByName()
    {
        Sprites.Sort((a, b) => string.Compare(a.name, b.name));
    }

    [ContextMenu("Sort by name numericly")]
    void SortByNameNumericly()
    {
        // Every name must parse as an integer, so "2" sorts before "10", which the text sort would
        // reverse.
        Sprites.Sort((a, b) =>
            int.Parse(a.name).CompareTo(int.Parse(b.name)));
    }

    void OnEnable()
    {
        try
        {
            // A repeated name makes ToDictionary throw; the error is logged and the index is left
            // unassigned.
            SpritesByName = Sprites.ToDictionary(x => x.name);
        }
        catch (System.ArgumentException e)
        {
            Debug.LogError("Sprites の名前が重複している? " + e.Message, this);
        }
    }

    public bool TryGetValue(string key, out Sprite value)
    {
        return SpritesByName.TryGetValue(key, out value);
    }
}
