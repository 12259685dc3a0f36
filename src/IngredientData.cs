/*
 * Serializable record of one ingredient: its index, name and description.
 */
using UnityEngine;

[System.Serializable]
public class IngredientData
{
    public int index;
    public string name;
    public string description;
}
