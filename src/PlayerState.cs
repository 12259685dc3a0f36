/*
 * Holds what the player has collected as lists of data objects. Queries match on each object's
 * index field by scanning a list from the start. Each Has method returns true on the first match
 * and false when the list is empty or has no match. The Position methods return the list slot
 * instead, or -1. Reset empties every list, including usedItems.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerState : MonoBehaviour {

    [HideInInspector] public List<MapData> maps;
    [HideInInspector] public List<ItemData> items;
    [HideInInspector] public List<IngredientData> ingredients;
    /// <summary>
    /// occultPowers holds IngredientData rather than a separate type, so it is searched on the same
    /// index field as ingredients.
    /// </summary>
    [HideInInspector] public List<IngredientData> occultPowers;
    [HideInInspector] public List<NoteData> notes;
    [HideInInspector] public List<SpiritData> spirits;
    [HideInInspector] public List<PowerData> powers;
    /// <summary>
    /// Stores plain indices rather than data objects; in this class only Reset touches it.
    /// </summary>
    [HideInInspector] public List<int> usedItems;

    public bool HasMap (int index)
    {
        foreach (MapData data in maps)
        {
            if (data.index == index)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasItem(int index)
    {
        foreach (ItemData data in items)
        {
            if (data.index == index)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasIngredient(int index)
    {
        foreach (IngredientData data in ingredients)
        {
            if (data.index == index)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasSpirit(int index)
    {
        foreach (SpiritData data in spirits)
        {
            if (data.index == index)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasPower(int index)
    {
        foreach (PowerData data in powers)
        {
            if (data.index == index)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the slot in ingredients, not the data index. If ingredients holds indices 5 and 9,
    /// asking for 9 gives 1 and asking for 3 gives -1. With duplicate indices the first slot wins.
    /// </summary>
    public int IngredientPosition(int index)
    {
        for (int i=0; i<ingredients.Count; i++)
        {
            if (ingredients[i].index == index)
            {
                return i;
            }
        }
        return -1;
    }

    public bool HasOccultPower(int index)
    {
        foreach (IngredientData data in occultPowers)
        {
            if (data.index == index)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasNote(int index)
    {
        foreach (NoteData data in notes)
        {
            if (data.index == index)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same slot lookup as IngredientPosition, but over occultPowers.
    /// </summary>
    public int OccultPowerPosition(int index)
    {
        for (int i=0; i<occultPowers.Count; i++)
        {
            if (occultPowers[i].index == index)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Clears each list in place instead of replacing it, so any other holder of a reference to
    /// these lists also sees them empty.
    /// </summary>
    public void Reset()
    {
        maps.Clear();
        items.Clear();
        ingredients.Clear();
        occultPowers.Clear();
        notes.Clear();
        spirits.Clear();
        powers.Clear();
        usedItems.Clear();
    }
}
