/// <summary>
/// Builds in-memory lookup tables from the JSON data currently held by JSONManager. Load must run
/// after JSONManager.currentJson is set. Each array is sized to the matching JSON list, and each
/// entry gets a fresh data object holding its position as index plus the fields copied from the
/// JSON. Maps and powers use the JSON string itself as their name. Occult powers reuse the
/// ingredient data type. The arrays are hidden from the inspector and are filled only by Load, and
/// calling Load again replaces every array with new objects.
/// </summary>
public class DB : UnityEngine.MonoBehaviour
{
    [UnityEngine.HideInInspector]
    public MapData[] maps;

    [UnityEngine.HideInInspector]
    public ItemData[] items;

    [UnityEngine.HideInInspector]
    public IngredientData[] ingredients;

    [UnityEngine.HideInInspector]
    public IngredientData[] occultPowers;

    [UnityEngine.HideInInspector]
    public NoteData[] notes;

    [UnityEngine.HideInInspector]
    public SpiritData[] spirits;

    [UnityEngine.HideInInspector]
    public PowerData[] powers;

    public void Load()
    {
        // Every entry stores its own array position, so maps[3].index is 3; the same rule holds
        // for each table below.
        maps = new MapData[JSONManager.currentJson.maps.Count];
        for (int i = 0; i < maps.Length; i++)
        {
            maps[i] = new MapData();
            maps[i].index = i;
            // A map's name is the raw string from the JSON maps list.
            maps[i].name = JSONManager.currentJson.maps[i];
        }

        items = new ItemData[JSONManager.currentJson.items.Count];
        for (int j = 0; j < items.Length; j++)
        {
            items[j] = new ItemData();
            items[j].index = j;
            items[j].name = JSONManager.currentJson.items[j].name;
            items[j].description = JSONManager.currentJson.items[j].description;
            // Only name, description and oneShot are copied from each JSON item; any other JSON
            // field is not carried over.
            items[j].oneShot = JSONManager.currentJson.items[j].oneShot;
        }

        ingredients = new IngredientData[JSONManager.currentJson.ingredients.Count];
        for (int k = 0; k < ingredients.Length; k++)
        {
            ingredients[k] = new IngredientData();
            ingredients[k].index = k;
            ingredients[k].name = JSONManager.currentJson.ingredients[k].name;
            ingredients[k].description = JSONManager.currentJson.ingredients[k].description;
        }

        // Occult powers reuse IngredientData because they carry the same name and description as
        // ingredients.
        occultPowers = new IngredientData[JSONManager.currentJson.occultPowers.Count];
        for (int l = 0; l < occultPowers.Length; l++)
        {
            occultPowers[l] = new IngredientData();
            occultPowers[l].index = l;
            occultPowers[l].name = JSONManager.currentJson.occultPowers[l].name;
            occultPowers[l].description = JSONManager.currentJson.occultPowers[l].description;
        }

        notes = new NoteData[JSONManager.currentJson.notes.Count];
        for (int m = 0; m < notes.Length; m++)
        {
            notes[m] = new NoteData();
            notes[m].index = m;
            notes[m].name = JSONManager.currentJson.notes[m].name;
            notes[m].text = JSONManager.currentJson.notes[m].text;
        }

        spirits = new SpiritData[JSONManager.currentJson.spirits.Count];
        for (int n = 0; n < spirits.Length; n++)
        {
            spirits[n] = new SpiritData();
            spirits[n].index = n;
            spirits[n].name = JSONManager.currentJson.spirits[n].name;
            spirits[n].title = JSONManager.currentJson.spirits[n].title;
            spirits[n].planet = JSONManager.currentJson.spirits[n].planet;
            spirits[n].tower = JSONManager.currentJson.spirits[n].tower;
            spirits[n].power = JSONManager.currentJson.spirits[n].power;
            // Spirit fields are copied one by one, so a field added to the JSON spirit type is
            // lost unless it is also copied here.
            spirits[n].unknownData = JSONManager.currentJson.spirits[n].unknownData;
            spirits[n].evocationParagraph = JSONManager.currentJson.spirits[n].evocationParagraph;
            spirits[n].note = JSONManager.currentJson.spirits[n].note;
        }

        powers = new PowerData[JSONManager.currentJson.powers.Count];
        // Reusing i is legal because the first loop's i is scoped to that loop.
        for (int i = 0; i < powers.Length; i++)
        {
            powers[i] = new PowerData();
            powers[i].index = i;
            powers[i].name = JSONManager.currentJson.powers[i];
        }
    }
}
