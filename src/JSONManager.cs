/*
 * Parses every text asset under Resources/Data/Texts into a TextJSON, one per language, and keeps
 * one of them as currentJson. InitializeJSONS must run before the other members, which index jsons
 * directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// JsonUtility maps JSON keys to these fields by name, so renaming a field stops it loading.
/// </summary>
[Serializable]
public class TextJSON
{
    public List<TextData> paragraphs;
    public List<string> maps;
    public List<ItemData> items;
    public List<IngredientData> ingredients;
    public List<IngredientData> occultPowers;
    public List<NoteData> notes;
    public List<SpiritData> spirits;
    public List<string> powers;
    public List<string> helps;
    public PlanetsTableData planetsTable;
    public LocalizableTexts localizableTexts;
    public List<TutorialData> tutorials;
}

public class JSONManager : MonoBehaviour
{
    public static TextJSON currentJson;
    public static List<TextJSON> jsons;

    public static int GetNumLanguages()
    {
        return jsons.Count;
    }

    public string GetLanguageName(int index)
    {
        return jsons[index].localizableTexts.options[16];
    }

    public static void SetCurrentLanguage(int index)
    {
        currentJson = jsons[index];
    }

    public static void InitializeJSONS()
    {
        TextAsset[] textAssets = Resources.LoadAll<TextAsset>("Data/Texts");
        jsons = new List<TextJSON>();
        // A language's index is its asset's position in LoadAll's order, and that is the index
        // SetCurrentLanguage and GetLanguageName expect.
        for (int i = 0; i < textAssets.Length; i++)
        {
            jsons.Add(JsonUtility.FromJson<TextJSON>(textAssets[i].text));
        }
    }

}
