/*
 * Serializable note record holding an ID, act number, name, text colour and font, a highlighted
 * word with its colour, and English text.
 */
using UnityEngine;


[System.Serializable]
public struct NoteData
{
    public int ID;
    public int Act;
    public string Name;
    public string TextColor;
    public string TextFont;
    public string HighlightWord;
    public string HighlightColor;
    public string TextEng;

    /// <summary>
    /// Assigns every field at once, in parameter order.
    /// </summary>
    public NoteData (int id, int act, string name, string textColor,
        string textFont, string highlightWord, string hightlightColor, string textEng)
    {
        ID = id;
        Act = act;
        Name = name;
        TextColor = textColor;
        TextFont = textFont;
        HighlightWord = highlightWord;
        HighlightColor = hightlightColor;
        TextEng = textEng;
    }
}
