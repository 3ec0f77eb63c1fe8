/*
 * Holds the game's settings, language texts and shared sounds for every scene through one static
 * instance. Awake registers the instance, keeps its object across scene loads and reads each
 * setting from PlayerPrefs, falling back to a default when none is saved. It then builds the
 * TextLoader and starts the menu music if music is on. The setters change a field and save it at
 * once, so nothing else has to be flushed.
 */
using UnityEngine;
using TM = TMPro;

/// <summary>
/// Keeps the settings, texts and shared sounds of the game across scenes.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager getInstance { get; private set; }

    public AudioSource menuMusic;
    public AudioSource clickSound;

    public string SETTING_LANGUAGE;
    /// <summary>
    /// Whether a language was ever saved; until then the menu forces the language choice.
    /// </summary>
    public bool languageSelected;
    public bool SETTING_MUSIC_ENABLED;
    public bool SETTING_SOUND_ENABLED;
    public int world1MaxUnlockedLevel, world2MaxUnlockedLevel, world3MaxUnlockedLevel, world4MaxUnlockedLevel, world5MaxUnlockedLevel;
    /// <summary>
    /// Half the width of the screen in world units.
    /// </summary>
    public float screenHalfWidth;
    public TM.TextMeshProFont secondaryFont;

    private TextLoader textLoader;

    private void Awake()
    {
        // Set in Awake, so the instance is null before then, and the last object to wake replaces
        // any earlier one.
        getInstance = this;
        DontDestroyOnLoad(gameObject);
        SETTING_LANGUAGE = PlayerPrefs.GetString("language", "gb");
        // Reading falls back to "gb", but this flag stays false until a language has actually been
        // saved.
        languageSelected = PlayerPrefs.HasKey("language");
        SETTING_MUSIC_ENABLED = PlayerPrefs.GetInt("music", 1) == 1;
        SETTING_SOUND_ENABLED = PlayerPrefs.GetInt("sound", 1) == 1;
        // Only world 1 starts with level 1 open; with 0, every level button of the other worlds
        // shows locked.
        world1MaxUnlockedLevel = PlayerPrefs.GetInt("world1", 1);
        world2MaxUnlockedLevel = PlayerPrefs.GetInt("world2", 0);
        world3MaxUnlockedLevel = PlayerPrefs.GetInt("world3", 0);
        world4MaxUnlockedLevel = PlayerPrefs.GetInt("world4", 0);
        world5MaxUnlockedLevel = PlayerPrefs.GetInt("world5", 0);
        // Taken once here; a camera size of 5 on a 1920x1080 screen gives 5 × 1.78 ≈ 8.89.
        screenHalfWidth = Camera.main.orthographicSize * Camera.main.aspect;
        textLoader = new TextLoader(SETTING_LANGUAGE);
        if (SETTING_MUSIC_ENABLED)
        {
            menuMusic.Play();
        }
    }

    public TextLoader getTextLoader()
    {
        return textLoader;
    }

    /// <summary>
    /// Saves the chosen language and loads its strings.
    /// </summary>
    public void reloadLanguage(string language)
    {
        SETTING_LANGUAGE = language;
        PlayerPrefs.SetString("language", language);
        languageSelected = true;
        textLoader = new TextLoader(language);
    }

    public void loadSecondaryFont(string name)
    {
        secondaryFont = Resources.Load<TM.TextMeshProFont>("fonts/" + name);
    }

    public void setMusicEnabled(bool enabled)
    {
        SETTING_MUSIC_ENABLED = enabled;
        PlayerPrefs.SetInt("music", enabled ? 1 : 0);
    }

    public void setSoundEnabled(bool enabled)
    {
        SETTING_SOUND_ENABLED = enabled;
        PlayerPrefs.SetInt("sound", enabled ? 1 : 0);
    }

    public void playButtonClickSound()
    {
        if (SETTING_SOUND_ENABLED)
        {
            clickSound.Play();
        }
    }
}
