using UnityEngine;

/// <summary>
/// The strings of one language, read from the text resource "texts/LANGUAGE" with one KEY=value
/// line each.
/// </summary>
public class TextLoader
{
    public string WORLD_MOUNTAINS, WORLD_DOCKS, WORLD_CITY, WORLD_SNOWLAND, WORLD_FOREST, WORLD_BONUS;
    public string INFO_BONUS, INFO_VERSION, INFO_PRODUCTION, INFO_DESIGN, SELECT_LANGUAGE;

    public TextLoader(string language)
    {
        string text = Resources.Load<TextAsset>("texts/" + language).text;
        foreach (string line in text.Split('\n'))
        {
            string[] pair = line.Trim().Split('=', 2);
            if (pair.Length == 2)
            {
                GetType().GetField(pair[0]).SetValue(this, pair[1]);
            }
        }
    }
}
