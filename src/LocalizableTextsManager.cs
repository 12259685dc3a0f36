/*
 * Supplies localized texts from JSONManager's current or indexed TextJSON, and fonts from fixed
 * positions in the fonts array, chosen by a FontId and the language index from OptionsPage.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[System.Serializable]
public class LocalizableTexts
{
    public List<string> mainMenu;
    public List<string> options;
    public string popupExitGameTitle;
    public string popupExitGameText;
    public string popupDeleteGameTitle;
    public string popupDeleteGameText;
    public string popupInputTitle;
    public string popupInputText;
    public List<string> titles;
    public List<string> spiritSheet;
    public List<string> miscellaneous;
    public List<string> planets;
    public List<string> kings;
    public List<string> marquis;
    public List<string> princes;
    public List<string> dukes;
    public List<string> scores;
    public List<string> controls;
}

public class LocalizableTextsManager : MonoBehaviour
{
    /// <summary>
    /// Layout the methods rely on: language indices 0 and 1 use 0, 1 and 2 for normal, menu-item
    /// and title text. Simplified Chinese uses 3 for normal text and 4 for the other two, and
    /// traditional Chinese uses 5 and 6 the same way. Cyrillic uses 7 for menu items and 8 for
    /// titles, and reuses 0 for normal text.
    /// </summary>
    public TMP_FontAsset[] fonts;

    public LocalizableTexts GetLocalizableTexts()
    {
        return JSONManager.currentJson.localizableTexts;
    }

    public LocalizableTexts GetLanguageLocalizableTexts(int index)
    {
        return JSONManager.jsons[index].localizableTexts;
    }

    /// <summary>
    /// Reads the language from the saved settings, while GetLocalizableFont reads
    /// OptionsPage.GetLanguageIndex instead.
    /// </summary>
    public bool IsChineseFont()
    {
        int language = FindObjectOfType<OptionsPage>().Settings().language;
        return language == (int)Language.SIMPLIFIED_CHINESE || language == (int)Language.TRADITIONAL_CHINESE;
    }

    public bool IsRussianFont()
    {
        return FindObjectOfType<OptionsPage>().Settings().language == (int)Language.CYRILLIC;
    }

    /// <summary>
    /// Returns fonts[1], the menu-item font of indices 0 and 1, whatever the language.
    /// </summary>
    public TMP_FontAsset GetStandardFontForNumbers()
    {
        return fonts[1];
    }

    /// <summary>
    /// Any language index not listed falls through to fonts[0], and so does any FontId left
    /// unmatched under indices 0 and 1 or Cyrillic.
    /// </summary>
    public TMP_FontAsset GetLocalizableFont(FontId fontId)
    {
        int languageIndex = FindObjectOfType<OptionsPage>().GetLanguageIndex();
        switch (languageIndex)
        {
            case 0:
            case 1:
                switch (fontId)
                {
                    case FontId.NORMAL:
                        return fonts[0];
                    case FontId.MENU_ITEM:
                        return fonts[1];
                    case FontId.TITLE:
                        return fonts[2];   
                }
                break;
            case (int)Language.SIMPLIFIED_CHINESE:
                switch (fontId)
                {
                    case FontId.NORMAL:
                        return fonts[3];
                    case FontId.MENU_ITEM:
                    case FontId.TITLE:
                        return fonts[4];
                    default:
                        return fonts[3];
                }
            case (int)Language.TRADITIONAL_CHINESE:
                switch (fontId)
                {
                    case FontId.NORMAL:
                        return fonts[5];
                    case FontId.MENU_ITEM:
                    case FontId.TITLE:
                        return fonts[6];
                    default:
                        return fonts[5];
                }
            case (int)Language.CYRILLIC:
                switch (fontId)
                {
                    case FontId.NORMAL:
                        return fonts[0];
                    case FontId.MENU_ITEM:
                        return fonts[7];
                    case FontId.TITLE:
                        return fonts[8];
                }
                break;
        }
        return fonts[0];
    }

    /// <summary>
    /// Returns only a normal-text font for each language and never a menu or title font.
    /// </summary>
    public TMP_FontAsset GetLanguageSelectionFont(int language)
    {
        switch (language)
        {
            case 0:
            case 1:
            case (int)Language.CYRILLIC:
                return fonts[0];
            case (int)Language.SIMPLIFIED_CHINESE:
                return fonts[3];
            case (int)Language.TRADITIONAL_CHINESE:
                return fonts[5];
        }
        return fonts[0];     
    }

    /// <summary>
    /// Line spacing is 50 for both Chinese languages and 0 for all others.
    /// </summary>
    public float GetLineSpacing()
    {
        return IsChineseFont() ? 50 : 0;
    }
}
