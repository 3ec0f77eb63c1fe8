using UnityEngine;
using TM = TMPro;

/// <summary>
/// Shows the levels of one world, open up to the highest unlocked one.
/// </summary>
public class LevelSelectionWindow : MonoBehaviour
{
    public TM.TextMeshPro titleText;
    public SpriteRenderer[] levelButtons;
    public Sprite levelOpen, levelLocked;

    /// <summary>
    /// Worlds are numbered from 1: mountains, docks, city, snowland, forest, then bonus as 6.
    /// </summary>
    public void displayLevels(int maxEnabledLevel, int worldID)
    {
        TextLoader textLoader = GameManager.getInstance.getTextLoader();
        string[] titles =
        {
            textLoader.WORLD_MOUNTAINS, textLoader.WORLD_DOCKS, textLoader.WORLD_CITY,
            textLoader.WORLD_SNOWLAND, textLoader.WORLD_FOREST, textLoader.WORLD_BONUS
        };
        titleText.text = titles[worldID - 1];
        for (int i = 0; i < levelButtons.Length; i++)
        {
            levelButtons[i].sprite = i + 1 <= maxEnabledLevel ? levelOpen : levelLocked;
        }
    }

    /// <summary>
    /// Every level of the bonus world is open.
    /// </summary>
    public void displayBonus()
    {
        displayLevels(levelButtons.Length, 6);
    }
}
