/*
 * Asset that finds icon sprites by short name: the name is prefixed with "T_IconSprite_" and
 * looked up in a name-to-index map built from the sprites list on first use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

[CreateAssetMenu]
public class IconSpriteGroup : ScriptableObject
{
    public List<Sprite> sprites;

    Dictionary<string, int> spritePairs;

    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// When sprite names repeat, the map keeps the index of the first occurrence.
    /// </summary>
    void Init()
    {
        spritePairs = new();
        for (int i = 0; i < sprites.Count; ++i)
        {
            if (!spritePairs.ContainsKey(sprites[i].name))
            {
                spritePairs.Add(sprites[i].name, i);
            }
        }
    }

    public Sprite GetSpriteByName(string name)
    {
        sb.Clear();
        // For "Gold" the key is "T_IconSprite_Gold"; a name with no match returns null.
        sb.Append("T_IconSprite_").Append(name);

        if (spritePairs == null)
        {
            Init();
        }

        if (spritePairs.ContainsKey(sb.ToString()))
        {

            return sprites[spritePairs[sb.ToString()]];
        }
        else
        {
            return null;
        }
    }

    public Texture GetTextureByName(string name)
    {
        sb.Clear();
        sb.Append("T_IconSprite_").Append(name);
        if (spritePairs == null)
        {
            Init();
        }

        if (spritePairs.ContainsKey(sb.ToString()))
        {
            return sprites[spritePairs[sb.ToString()]].texture;
        }
        else
        {
            return null;
        }
    }

    public Sprite GetSpriteByIndex(int index)
    {
        // Reads the list directly without the map; an index outside the list throws
        // ArgumentOutOfRangeException.
        return sprites[index];
    }

    public string GetSpriteNameByIndex(int index)
    {
        if (spritePairs == null)
        {
            Init();
        }

        if (index < 0 || index >= spritePairs.Keys.Count)
        {
            return "";
        }

        var targetPair = spritePairs.ElementAt(index);
        // Removing 13 characters drops the "T_IconSprite_" prefix, so "T_IconSprite_Gold" yields
        // "Gold".
        string rawName = targetPair.Key.Remove(0, 13);

        return rawName;
    }

    public List<string> GetSpriteNames()
    {
        if (spritePairs == null)
        {
            Init();
        }

        // Unlike GetSpriteNameByIndex, these names keep the prefix.
        return spritePairs.Keys.ToList<string>();
    }
}
