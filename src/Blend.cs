/*
 * Serializable recipe: one occult power index, ingredient indices, and the paragraph it unlocks.
 */
using UnityEngine;


[System.Serializable]
public class Blend
{
    public int occultPower;
    public int[] ingredients;
    public int paragraphToUnlock;
}
