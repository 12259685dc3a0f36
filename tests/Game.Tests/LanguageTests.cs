/*
 * Checks that DB.Load fills its tables from the language file chosen in JSONManager, with English
 * at index 0 and Italian at index 1. Both tests call InitializeJSONS and SetCurrentLanguage before
 * Load.
 */
using UnityEngine;
using Xunit;

public class LanguageTests : SceneTest
{
    [Fact]
    public void TablesAreFilledFromTheLanguageFile()
    {
        JSONManager.InitializeJSONS();
        JSONManager.SetCurrentLanguage(0);
        DB db = new GameObject("DB").AddComponent<DB>();

        db.Load();

        // There are fourteen items, and an entry's index matches its position, as items[3] shows.
        Assert.Equal(14, db.items.Length);
        Assert.Equal(3, db.items[3].index);
        Assert.Equal("Item 3", db.items[3].name);
        Assert.Equal("Description of item 3.", db.items[3].description);
        Assert.True(db.items[3].oneShot);
        Assert.False(db.items[2].oneShot);
        Assert.Equal("Ingredient 8", db.ingredients[8].name);
        Assert.Equal(8, db.ingredients[8].index);
        Assert.Equal("Description of occult power 2.", db.occultPowers[2].description);
        Assert.Equal("Text of note 10.", db.notes[10].text);
        Assert.Equal(16, db.notes[16].index);
        Assert.Equal("Zepar", db.spirits[5].name);
        Assert.Equal(5, db.spirits[5].index);
        Assert.Equal("Tower 4", db.spirits[4].tower);
        Assert.Equal(1, db.spirits[1].unknownData);
        // Powers are looked up by PowerId rather than by a number.
        Assert.Equal("Drone", db.powers[PowerId.DRONE].name);
        Assert.Equal(PowerId.LASER, db.powers[PowerId.LASER].index);
        Assert.Equal("Map 4", db.maps[4].name);
    }

    [Fact]
    public void SecondLanguageFileIsIndexOne()
    {
        JSONManager.InitializeJSONS();
        JSONManager.SetCurrentLanguage(1);
        DB db = new GameObject("DB").AddComponent<DB>();

        db.Load();

        Assert.Equal(2, JSONManager.GetNumLanguages());
        Assert.Equal("Oggetto 3", db.items[3].name);
        // GetLanguageName is an instance call, so a throwaway JSONManager component is made for
        // it.
        Assert.Equal("Italiano", new GameObject().AddComponent<JSONManager>().GetLanguageName(1));
    }
}
