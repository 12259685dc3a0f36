/*
 * Covers the title screen's file-selection page and WadManager's save slots. OpenSlots starts the
 * scene and can prepare slot files before Play is clicked, so the page reads whatever was set up.
 * The tests check empty slots on a new folder, a full round trip of WAD fields with the slot's
 * shown date, a slot file holding another serialized type, and the delete button's confirmation
 * popup.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using Xunit;

public class SaveSlotTests : SceneTest
{
    /// <summary>
    /// The callback runs after start-up but before Play is clicked, so any files it writes are in
    /// place when the selection page fills its texts. The wait ends once the third slot text is
    /// shown and input is enabled again.
    /// </summary>
    Scene OpenSlots(Action<Scene> beforeOpening = null)
    {
        Scene scene = StartUp();
        beforeOpening?.Invoke(scene);
        scene.titleScreen.pageLeft.menuItems[0].GetComponent<TextItem>().Click();
        Assert.True(Frames.RunUntil(() => scene.fileSelectionPage.texts[2].activeSelf && !scene.inputManager.IsInputDisabled()));
        return scene;
    }

    static string SlotText(Scene scene, int slot)
    {
        return scene.fileSelectionPage.texts[slot].GetComponent<TextMeshProUGUI>().text;
    }

    static void SaveInto(WadManager wadManager, int slot)
    {
        // InitSlots and Init run before any field is set. SetCurrentSlot then picks which file
        // Save writes.
        wadManager.InitSlots();
        wadManager.Init();
        wadManager.wad.currentParagraphIndex = 42;
        wadManager.wad.numErrors = 3;
        wadManager.wad.items.Add(7);
        // A delayed action with an argument list checks that nested objects also round-trip, not
        // just plain fields.
        wadManager.wad.delayedActions.Add(new Action(ActionType.ADD_ITEM) { arguments = { 5 } });
        wadManager.wad.currentPage = PageType.NOTES;
        wadManager.SetCurrentSlot(slot);
        wadManager.Save();
    }

    [Fact]
    public void PlayShowsThreeEmptySlotsOnANewFolder()
    {
        Scene scene = OpenSlots();

        Assert.Equal(TitlePageType.FILE_SELECTION, scene.titleScreen.currentPage);
        // Opening the page on a new folder creates three .wad files.
        Assert.Equal(3, Directory.GetFiles(dataPath + "/WADS", "*.wad").Length);
        Assert.All(Enumerable.Range(0, 3), i => Assert.Equal("Empty", SlotText(scene, i)));
        Assert.All(scene.fileSelectionPage.buttons, b => Assert.False(b.activeSelf));
        Assert.False(scene.titleScreen.pageRight.spheres.activeSelf);
    }

    [Fact]
    public void SavedSlotShowsItsDateAndLoadsBackTheSameGame()
    {
        DateTime saved = new DateTime(2026, 3, 1, 9, 30, 0);
        Scene scene = OpenSlots(s =>
        {
            SaveInto(s.wadManager, 1);
            // Saved on the first of March and read since.
            string path = Directory.GetFiles(dataPath + "/WADS", "*.wad")[1];
            // The access time is set later than the write time. The expected slot text below
            // matches the write time, so the shown date comes from the last write.
            File.SetLastWriteTime(path, saved);
            File.SetLastAccessTime(path, DateTime.Now);
        });

        Assert.Equal("Empty", SlotText(scene, 0));
        // The date and time format follows en-US, which the base class sets as the current UI
        // culture.
        Assert.Equal(saved.ToShortDateString() + " " + saved.ToShortTimeString(), SlotText(scene, 1));
        Assert.True(scene.fileSelectionPage.buttons[1].activeSelf);
        Assert.False(scene.wadManager.IsFileEmpty(1));
        Assert.True(scene.wadManager.IsFileEmpty(2));

        // Init runs before Load, just as in SaveInto. Each field set there is then checked after
        // the load.
        scene.wadManager.Init();
        scene.wadManager.Load(1);

        WAD wad = scene.wadManager.wad;
        Assert.Equal(42, wad.currentParagraphIndex);
        Assert.Equal(3, wad.numErrors);
        Assert.Equal(new[] { 7 }, wad.items);
        Assert.Equal(ActionType.ADD_ITEM, wad.delayedActions[0].type);
        Assert.Equal(new[] { 5 }, wad.delayedActions[0].arguments);
        Assert.Equal(PageType.NOTES, wad.currentPage);
    }

    [Fact]
    public void ASlotHoldingSomethingElseIsRefusedAndCanStillBeDeleted()
    {
        Scene scene = OpenSlots(s =>
        {
            s.wadManager.InitSlots();
            // The file holds a validly serialized object of another type, a Choice. Load still
            // refuses it with a SerializationException.
            using (FileStream file = File.Create(Directory.GetFiles(dataPath + "/WADS", "*.wad")[0]))
            {
                new BinaryFormatter().Serialize(file, new Choice(3, "The well"));
            }
        });

        Assert.Throws<SerializationException>(() => scene.wadManager.Load(0));

        // Deleting works even though the slot could not be loaded.
        scene.fileSelectionPage.buttons[0].GetComponent<Icon>().Click();
        scene.popup.okButton.GetComponent<Icon>().Click();
        Assert.True(scene.wadManager.IsFileEmpty(0));
    }

    [Fact]
    public void DeleteAsksFirstAndOnlyOkEmptiesTheSlot()
    {
        Scene scene = OpenSlots(s => SaveInto(s.wadManager, 0));
        GameObject deleteButton = scene.fileSelectionPage.buttons[0];

        // The first click only opens the popup and disables input. Cancel leaves the file as it
        // was.
        deleteButton.GetComponent<Icon>().Click();
        Assert.True(scene.popup.gameObject.activeSelf);
        Assert.Equal("Delete this game?", scene.popup.text.GetComponent<TextMeshProUGUI>().text);
        Assert.True(scene.inputManager.IsInputDisabled());
        scene.popup.cancelButton.GetComponent<Icon>().Click();

        Assert.False(scene.popup.gameObject.activeSelf);
        Assert.False(scene.wadManager.IsFileEmpty(0));
        Assert.True(deleteButton.activeSelf);

        deleteButton.GetComponent<Icon>().Click();
        scene.popup.okButton.GetComponent<Icon>().Click();

        Assert.True(scene.wadManager.IsFileEmpty(0));
        Assert.Equal("Empty", SlotText(scene, 0));
        Assert.False(deleteButton.activeSelf);
        // After OK, input is enabled again and the slot shows as empty with its button hidden.
        Assert.False(scene.inputManager.IsInputDisabled());
    }
}
