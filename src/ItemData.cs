/*
 * Serializable data for one ingredient or occult power item.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ItemData
{
    public int index;
    public string name;
    public string description;
    public bool oneShot;
}
