/*
 * Holds static UI helpers shared by the game. GetColorPalette maps named palette entries to
 * colours parsed from hex strings, and GetColorFromRarity maps item rarities onto the rarity
 * entries of that palette. A few fixed colours are exposed as static fields. The remaining methods
 * read text files under the streaming-assets folder or use the selected locale to return a
 * language name, a community link or a patch-notes link.
 */
using GameData;
using Item = GameData.Item;
using System.IO;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class GlobalData
{
    /// <summary>
    /// Each call parses the colour from its hex string again rather than caching it.
    /// </summary>
    public static Color GetColorPalette(EColorPalette colorPalette)
    {
        // A palette value not listed in the switch returns black.
        Color color = Color.black;
        switch (colorPalette)
        {
            case EColorPalette.gold:
                // If parsing fails, TryParseHtmlString leaves the out colour at its default, not
                // at the black set above.
                ColorUtility.TryParseHtmlString("#ffd700", out color);
                break;
            case EColorPalette.lawngreen:
                ColorUtility.TryParseHtmlString("#7cfc00", out color);
                break;
            case EColorPalette.tomato:
                ColorUtility.TryParseHtmlString("#FF6347", out color);
                break;
            case EColorPalette.grey:
                ColorUtility.TryParseHtmlString("#a9a9a9", out color);
                break;
            case EColorPalette.skyblue:
                ColorUtility.TryParseHtmlString("#87ceeb", out color);
                break;
            case EColorPalette.violet:
                ColorUtility.TryParseHtmlString("#ee82ee", out color);
                break;
            case EColorPalette.indianred:
                ColorUtility.TryParseHtmlString("#cd5c5c", out color);
                break;
            case EColorPalette.cornflowerblue:
                ColorUtility.TryParseHtmlString("#6495ed", out color);
                break;
            case EColorPalette.mediumpurple:
                ColorUtility.TryParseHtmlString("#9370db", out color);
                break;
            case EColorPalette.mediumseagreen:
                ColorUtility.TryParseHtmlString("#3cb371", out color);
                break;
            case EColorPalette.darkorange:
                ColorUtility.TryParseHtmlString("#FF8C00", out color);
                break;
            case EColorPalette.red_wip:
                ColorUtility.TryParseHtmlString("#ff0000", out color);
                break;
            case EColorPalette.rarity_common:
                ColorUtility.TryParseHtmlString("#808080", out color);
                break;
            case EColorPalette.rarity_uncommon:
                ColorUtility.TryParseHtmlString("#3cb371", out color);
                break;
            case EColorPalette.rarity_outstanding:
                ColorUtility.TryParseHtmlString("#6495ed", out color);
                break;
            case EColorPalette.rarity_rare:
                ColorUtility.TryParseHtmlString("#ee82ee", out color);
                break;
            case EColorPalette.rarity_legendary:
                ColorUtility.TryParseHtmlString("#F0E68C", out color);
                break;
            case EColorPalette.white:
                ColorUtility.TryParseHtmlString("#ffffff", out color);
                break;
            case EColorPalette.darkgrey:
                ColorUtility.TryParseHtmlString("#778899", out color);
                break;
            case EColorPalette.medalliongold:
                ColorUtility.TryParseHtmlString("#D3A54F", out color);
                break;
            case EColorPalette.strgrid:
                ColorUtility.TryParseHtmlString("#EEDE37", out color);
                break;
        }


        return color;
    }

    /// <summary>
    /// A rarity not listed in the switch returns white. Listed rarities go through the rarity
    /// entries of GetColorPalette, so changing a rarity colour there changes it here too.
    /// </summary>
    public static Color GetColorFromRarity(Item.ItemRarities rarity)
    {
        Color color = Color.white;
        switch (rarity)
        {
            case Item.ItemRarities.Legendary:
                color = GetColorPalette(EColorPalette.rarity_legendary);
                break;
            case Item.ItemRarities.Rare:
                color = GetColorPalette(EColorPalette.rarity_rare);
                break;
            case Item.ItemRarities.Outstanding:
                color = GetColorPalette(EColorPalette.rarity_outstanding);
                break;
            case Item.ItemRarities.Uncommon:
                color = GetColorPalette(EColorPalette.rarity_uncommon);
                break;
            case Item.ItemRarities.Common:
                color = GetColorPalette(EColorPalette.rarity_common);
                break;
        }
        return color;
    }

    public static Color hostileUiColor = Color.red;
    /// <summary>
    /// Full red, 0.66 green, no blue, fully opaque.
    /// </summary>
    public static Color guardUiColor = new Color(255 / 255f, 0.66f, 0 / 255f, 255 / 255f);
    /// <summary>
    /// A dark red made only from a 0.4 red channel, fully opaque.
    /// </summary>
    public static Color stopCruiseColor = new Color(0.4f, 0 / 255f, 0 / 255f, 255 / 255f);

    /// <summary>
    /// The file is read again on every call and holds one native language name per line. The locale
    /// index picks the line, so the line order must follow the locale order.
    /// </summary>
    public static string GetLanguageNativeNameFromLocaleIndex(int idx)
    {
        string[] lines = File.ReadAllLines(Application.streamingAssetsPath + "/" + "Localization" + "/" + "CustomLanguageNativeName.txt");
        return lines[idx];
    }

    /// <summary>
    /// Uses the selected locale only when a locale choice has been saved in PlayerPrefs; otherwise
    /// it returns the default link.
    /// </summary>
    public static string GetCommunityUrlFromCurrentLocale()
    {
        if (PlayerPrefs.HasKey("selected-locale"))
        {
            // Both Chinese locale codes map to a different link from every other locale.
            switch (LocalizationSettings.SelectedLocale.Identifier.Code)
            {
                case "zh-Hans":
                    return "https://qm.qq.com/cgi-bin/qm/qr?_wv=1027&k=EXAMPLE_GROUP_KEY";
                case "zh-TW":
                    return "https://qm.qq.com/cgi-bin/qm/qr?_wv=1027&k=EXAMPLE_GROUP_KEY";
                default:
                    return "https://discord.com/invite/EXAMPLE_INVITE";
            }
        }
        else
        {
            return "https://discord.com/invite/EXAMPLE_INVITE";
        }
    }

    public static string GetPatchNotesUrl()
    {
        string[] lines = File.ReadAllLines(Application.streamingAssetsPath + "/PatchURL.txt");
        int index;
        // With no saved locale choice, the default first line is used whatever locale is active.
        if (!PlayerPrefs.HasKey("selected-locale"))
        {
            index = 0;
        }
        else
        {
            switch(LocalizationSettings.SelectedLocale.Identifier.Code)
            {
                case "zh-Hans":
                case "zh-TW":
                    index = 1;
                    break;
                default:
                    index = 0;
                    break;

            }
        }

        // Clamping keeps a one-line file working: a Chinese locale asks for index 1, gets index 0,
        // and so falls back to the default link.
        index = Mathf.Min(index, lines.Length - 1);
        return lines[index];
    }
}
