/*
 * Serializable record pairing a title with a list of page strings.
 */
using System.Collections.Generic;

[System.Serializable]
public class TextData {
    public string title;
    public List<string> pages;
}
