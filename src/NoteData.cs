/*
 * Serializable note record with an index, a display name and body text.
 */
using UnityEngine;

[System.Serializable]
public class NoteData {
    public int index;
    public string name;
    public string text;
}
