/*
 * Asset data for one story paragraph: its index, the paragraph indices listed as choices, its
 * actions and puzzle, and several display flags.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Paragraph", menuName = "ScriptableObjects/Paragraph", order = 6)]
public class ParagraphData : ScriptableObject {

    public int index;
    public List<int> choices;
    public List<Action> actions;
    public Puzzle puzzle;
    public bool oneShot;
    public bool hidden;
    public bool lockMap;
    /// <summary>
    /// Defaults to -1, which no list index can equal.
    /// </summary>
    public int voiceOverIndex = -1;
}
