/*
 * Holds a list of paragraph indexes and answers whether a paragraph is in it, anywhere or at a
 * given position.
 */
using System.Collections.Generic;

[System.Serializable]
public class UpdatedParagraphs
{
    public List<int> paragraphIndexes;

    public UpdatedParagraphs()
    {
        paragraphIndexes = new();
    }

    public bool IsUpdatedParagraph(int paragraphIndex)
    {
        return paragraphIndexes.Contains(paragraphIndex);
    }

    /// <summary>
    /// position must be a valid list index, or the List indexer throws ArgumentOutOfRangeException.
    /// </summary>
    public bool IsUpdatedParagraph(int paragraphIndex, int position)
    {
        return paragraphIndexes[position] == paragraphIndex;
    }
}
