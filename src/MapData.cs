/*
 * Serializable map entry pairing a numeric index with a name.
 */
using UnityEngine;

[System.Serializable]
public class MapData {
    public int index;
    public string name;
}
