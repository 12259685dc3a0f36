/*
 * Plain data types for story paragraphs: each Paragraph holds its pages, choices that lead to
 * other paragraphs by index, typed actions with integer arguments, and an optional puzzle. Indexes
 * default to -1 where a value is not set.
 */
using System.Collections.Generic;

[System.Serializable]
public class Choice
{
    public int paragraphIndex;
    public string name;

    public Choice(int index, string name)
    {
        this.paragraphIndex = index;
        this.name = name;
    }
}

[System.Serializable]
public class Action
{
    public ActionType type;
    public List<int> arguments;

    public Action(ActionType type)
    {
        this.type = type;
        this.arguments = new();
    }
}

[System.Serializable]
public class Puzzle
{
    /// <summary>
    /// -1 in either field marks no item or no target paragraph.
    /// </summary>
    public int itemIndex = -1;
    public int paragraphIndex = -1;

    public Puzzle(int itemIndex = -1, int paragraphIndex = -1)
    {
        this.itemIndex = itemIndex;
        this.paragraphIndex = paragraphIndex;
    }
}

public class ParagraphPage
{
    public string text;
    public float dropCapTextBottomHeight;
    public SpecialElementType specialElement = SpecialElementType.UNDEFINED;
    public string specialText = "";
    public string inscriptionText = "";
    /// <summary>
    /// Defaults to -1, as do Paragraph index and voiceOverIndex.
    /// </summary>
    public int filler = -1;
}

public class Paragraph
{
    public int index;
    public string title;
    public List<ParagraphPage> pages;
    public List<Choice> choices;
    public List<Action> actions;
    public Puzzle puzzle;
    public bool oneShot;
    public bool shown;
    public bool hidden;
    public bool lockMap;
    public int voiceOverIndex;

    public Paragraph(int index = -1)
    {
        this.index = index;
        this.voiceOverIndex = -1;
        pages = new();
        choices = new();
        actions = new();
    }
}
