/*
 * Runs the main menu: onStart reads the settings from GameManager, then each update spins the sun
 * and turns taps into actions through handleInput. Presses open settings, credits and the language
 * bar, or toggle music and sound, while releases pick a language or start play, so tapping the
 * flag shows the bar and a later release over a flag chooses one. Choosing a language reloads
 * GameManager's language, the play button sprites and the info text. When GameManager reports that
 * no language has been selected, the bar is forced open and blocks the other menu buttons until a
 * choice is made. forceLanguagesDisplayed, languagesVisible and creditsVisible together decide
 * what back closes.
 */
using UnityEngine;
using TM = TMPro;

/// <summary>
/// Handles menu scene.
/// </summary>
public class MenuScene : BaseScene
{
    [Header("Language:")]
    public SpriteRenderer flagSpriteRenderer;
    /// <summary>
    /// Flag sprites matched to language codes; the "sp" code uses the es sprite.
    /// </summary>
    public Sprite gb, pl, es, tl, ru, it, de;
    public TM.TextMeshPro selectLanguageText;
    public TM.TextMeshPro infoText;

    [Space(10)]
    public SpriteRenderer playButton1;
    public Transform sunTransform;
    public BoxCollider2D playButtonCollider;
    public GameObject creditsWindow;
    public GameObject settingsBar;
    public GameObject languagesWindow;

    [Header("Settings bar:")]
    public SpriteRenderer musicRenderer;
    public SpriteRenderer soundRenderer;

    public Sprite musicON, musicOFF;
    public Sprite soundON, soundOFF;

    public Animator animFlag;
    public Animator animInfo;
    public Animator animSettings;

    private GameManager gameManager;
    /// <summary>
    /// Set by a press on play and cleared by any release; the end of handleInput picks the play
    /// sprite from it every frame.
    /// </summary>
    private bool playButtonPressed;
    private bool musicEnabled;
    private bool soundEnabled;
    private bool creditsVisible;
    private bool languagesVisible;
    /// <summary>
    /// While true, back can't close the languages bar and presses on play, settings, credits and
    /// flag are ignored; only choosing a language clears it.
    /// </summary>
    private bool forceLanguagesDisplayed;
    /// <summary>
    /// Loaded from Resources by language code, with suffix 2 for the pressed look and 1 for the
    /// normal one.
    /// </summary>
    private Sprite playPressed;
    private Sprite playNotPressed;

    private void Awake()
    {
        // Both windows start hidden; onStart may force the languages bar open again.
        creditsWindow.SetActive(false);
        languagesWindow.SetActive(false);
    }

    public override void onStart()
    {
        // gameManager is first set here rather than in Awake, so nothing in this class may use it
        // before onStart.
        gameManager = GameManager.getInstance;
        musicEnabled = gameManager.SETTING_MUSIC_ENABLED;
        soundEnabled = gameManager.SETTING_SOUND_ENABLED;
        // updateLanguageIcon may also ask GameManager to load a secondary font for the current
        // language.
        prepareSettingButtons();
        updateLanguageIcon();
        updatePlayButton();
        initText();
        // With no language chosen yet, the bar is forced open and locked.
        if (!gameManager.languageSelected)
        {
            forceLanguagesWindowDisplayed();
        }
    }

    public override void onUpdate()
    {
        handleSunAnimation();
        handleInput();
    }

    public override void onBackButtonPressed()
    {
        // Back never closes a forced bar; in that state it falls through to closing credits or
        // quitting.
        if (languagesVisible && !forceLanguagesDisplayed)
        {
            setLanguagesBarDisplayed(false);
        }
        else if (creditsVisible)
        {
            creditsWindow.SetActive(false);
            creditsVisible = false;
        }
        else
        {
            // Application.Quit has no effect inside the Unity editor.
            Application.Quit();
        }
    }

    private void initText()
    {
        TextLoader textLoader = gameManager.getTextLoader();
        // Rebuilt after each language change so the credit labels use the current text loader's
        // strings.
        infoText.text = textLoader.INFO_VERSION + " 1.0\n" +
                        textLoader.INFO_PRODUCTION + "\n<color=yellow>alex norden</color>\n" +
                        textLoader.INFO_DESIGN + "\n<color=yellow>sam riverton</color>\n" +
                        "WWW.STUDIO.EXAMPLE";
    }

    /// <summary>
    /// Updates flag sprite during start.
    /// </summary>
    private void updateLanguageIcon()
    {
        selectLanguageText.text = gameManager.getTextLoader().SELECT_LANGUAGE;
        // Codes not listed leave the flag sprite unchanged. "sp", "ru", "tl" and "de" also ask
        // GameManager to load a secondary font, which MapScene later reads as
        // gameManager.secondaryFont.
        switch (gameManager.SETTING_LANGUAGE)
        {
            case "gb": flagSpriteRenderer.sprite = gb;
                break;
            case "pl": flagSpriteRenderer.sprite = pl;
                break;
            case "sp":
                flagSpriteRenderer.sprite = es;
                gameManager.loadSecondaryFont("espana");
                break;
            case "ru":
                flagSpriteRenderer.sprite = ru;
                gameManager.loadSecondaryFont("russia");
                break;
            case "it": flagSpriteRenderer.sprite = it;
                break;
            case "tl":
                flagSpriteRenderer.sprite = tl;
                gameManager.loadSecondaryFont("tl");
                break;
            case "de":
                flagSpriteRenderer.sprite = de;
                gameManager.loadSecondaryFont("de");
                break;
        }
    }

    private void updatePlayButton()
    {
        // The path is the language code plus 1 or 2; e.g. "pl" loads gfx/menu/play/pl1 and
        // gfx/menu/play/pl2. Resources.Load returns null if no sprite exists at that path.
        playNotPressed =
            Resources.Load<Sprite>("gfx/menu/play/" + gameManager.SETTING_LANGUAGE + "1");
        playPressed = Resources.Load<Sprite>("gfx/menu/play/" + gameManager.SETTING_LANGUAGE + "2");
        playButton1.sprite = playNotPressed;
    }

    /// <summary>
    /// Shows the languages selection bar on the left. Called when language is not set yet. You can't exit it without
    /// selecting language.
    /// </summary>
    public void forceLanguagesWindowDisplayed()
    {
        forceLanguagesDisplayed = true;
        setLanguagesBarDisplayed(true);
    }

    /// <summary>
    /// Shows and hides languages selection bar on the left.
    /// </summary>
    /// <param name="displayed">Determines should bar be displayed or hidden.</param>
    private void setLanguagesBarDisplayed(bool displayed)
    {
        // The play collider is disabled while the bar is shown, so a release over play can't start
        // the game through the bar.
        languagesWindow.SetActive(displayed);
        playButtonCollider.enabled = !displayed;
        languagesVisible = displayed;
    }

    private void onLanguageSelected(string language, Sprite newSprite)
    {
        // Uses the code just chosen, before reloadLanguage runs, with the same naming as
        // updatePlayButton.
        playNotPressed = Resources.Load<Sprite>("gfx/menu/play/" + language + "1");
        playPressed = Resources.Load<Sprite>("gfx/menu/play/" + language + "2");
        playButton1.sprite = playNotPressed;
        // The texts below are read after this call, from the text loader GameManager returns at
        // that point.
        gameManager.reloadLanguage(language);
        setLanguagesBarDisplayed(false);
        // Clears the lock after the bar is hidden, so normal back and button handling resume.
        forceLanguagesDisplayed = false;
        flagSpriteRenderer.sprite = newSprite;
        selectLanguageText.text = gameManager.getTextLoader().SELECT_LANGUAGE;
        initText();
    }

    private void updateFlagSprite(Sprite newSprite)
    {
        flagSpriteRenderer.sprite = newSprite;
    }

    /// <summary>
    /// Arranges setting buttons when menu is loaded.
    /// </summary>
    private void prepareSettingButtons()
    {
        Vector2 pos = settingsBar.transform.position;
        // Right-aligns the settings bar by placing its right edge on the screen half width; e.g.
        // half width 6.4 and a bar half width of 1.2 give x = 5.2. This uses world position and
        // adds no margin.
        pos.x = gameManager.screenHalfWidth - settingsBar.GetComponent<SpriteRenderer>().bounds.extents.x;
        settingsBar.transform.position = pos;
        // Only the off states are applied; enabled buttons keep the sprite set in the scene.
        if (!musicEnabled)
        {
            musicRenderer.sprite = musicOFF;
        }
        if (!soundEnabled)
        {
            soundRenderer.sprite = soundOFF;
        }
    }

    private void handleFlagButton()
    {
        setLanguagesBarDisplayed(!languagesVisible);
        gameManager.playButtonClickSound();
    }

    private void handleSettingsButton()
    {
        gameManager.playButtonClickSound();
        SceneAnimator.loadLevel(3, 0.5f, 0.5f, Color.black);
    }

    private void handleCreditsButton()
    {
        // Opening credits first hides the languages bar, so the two are never shown together.
        if (creditsVisible)
        {
            creditsWindow.SetActive(false);
            creditsVisible = false;
        }
        else
        {
            setLanguagesBarDisplayed(false);
            creditsWindow.SetActive(true);
            creditsVisible = true;
        }
        gameManager.playButtonClickSound();
    }

    private void handleMusicButton()
    {
        // Music starts or stops at once on GameManager's menuMusic, and the new state is stored
        // through setMusicEnabled. The sound toggle below only changes its flag and icon before
        // storing the setting.
        if (musicEnabled)
        {
            musicEnabled = false;
            musicRenderer.sprite = musicOFF;
            gameManager.menuMusic.Stop();
        }
        else
        {
            musicEnabled = true;
            musicRenderer.sprite = musicON;
            gameManager.menuMusic.Play();
        }
        gameManager.playButtonClickSound();
        gameManager.setMusicEnabled(musicEnabled);
    }

    private void handleSoundButton()
    {
        if (soundEnabled)
        {
            soundEnabled = false;
            soundRenderer.sprite = soundOFF;
        }
        else
        {
            soundEnabled = true;
            soundRenderer.sprite = soundON;
        }
        gameManager.playButtonClickSound();
        gameManager.setSoundEnabled(soundEnabled);
    }

    private void handleInput()
    {
        // Presses trigger most buttons, while releases handle language flags and play, so a press
        // on play only shows the pressed sprite until the finger lifts.
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 touchPos = new Vector2(point.x, point.y);
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
            // While credits are open, any press, on a collider or not, only closes them and
            // replays the info animation.
            if (creditsVisible)
            {
                creditsWindow.SetActive(false);
                creditsVisible = false;
                animInfo.SetTrigger("start");
                gameManager.playButtonClickSound();
            }
            else
            {
                if (hit.collider != null)
                {
                    switch (hit.collider.gameObject.name)
                    {
                        case "play":
                            // Play, settings, credit and flag are ignored while the language
                            // choice is forced; music and sound still work.
                            if (!forceLanguagesDisplayed)
                            {
                                gameManager.playButtonClickSound();
                                playButtonPressed = true;
                            }
                            break;
                        case "settings":
                            if (!forceLanguagesDisplayed)
                            {
                                handleSettingsButton();
                                animSettings.SetTrigger("start");
                            }
                            break;
                        case "credit":
                            if (!forceLanguagesDisplayed)
                            {
                                handleCreditsButton();
                                animInfo.SetTrigger("start");
                            }
                            break;
                        case "flag":
                            if (!forceLanguagesDisplayed)
                            {
                                handleFlagButton();
                                animFlag.SetTrigger("start");
                            }
                            break;
                        case "music":
                            handleMusicButton();
                            break;
                        case "sound":
                            handleSoundButton();
                            break;
                    }
                }
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 touchPos = new Vector2(point.x, point.y);
            // Cleared on every release, wherever it happens, so the play sprite reverts even if
            // the finger slid off the button.
            playButtonPressed = false;
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
            if (hit.collider != null)
            {
                switch (hit.collider.gameObject.name)
                {
                    case "gb":
                        gameManager.playButtonClickSound();
                        onLanguageSelected("gb", gb);
                        break;
                    case "pl":
                        gameManager.playButtonClickSound();
                        onLanguageSelected("pl", pl);
                        break;
                    case "ru":
                        gameManager.playButtonClickSound();
                        onLanguageSelected("ru", ru);
                        // "ru", "sp", "de" and "tl" load their secondary font after
                        // onLanguageSelected, using the same names as updateLanguageIcon.
                        gameManager.loadSecondaryFont("russia");
                        break;
                    case "sp":
                        gameManager.playButtonClickSound();
                        onLanguageSelected("sp", es);
                        gameManager.loadSecondaryFont("espana");
                        break;
                    case "de":
                        gameManager.playButtonClickSound();
                        onLanguageSelected("de", de);
                        gameManager.loadSecondaryFont("de");
                        break;
                    case "it":
                        gameManager.playButtonClickSound();
                        onLanguageSelected("it", it);
                        break;
                    case "tl":
                        gameManager.playButtonClickSound();
                        onLanguageSelected("tl", tl);
                        gameManager.loadSecondaryFont("tl");
                        break;
                    case "play":
                        // Play only starts on a release over the play collider, which is disabled
                        // while the languages bar is shown.
                        SceneAnimator.loadLevel(1, 0.5f, 0.5f, Color.black);
                        break;
                }
            }
        }
        // Reapplied every frame from playButtonPressed, so this overrides the sprite set by
        // onLanguageSelected and updatePlayButton.
        if (playButtonPressed)
        {
            playButton1.sprite = playPressed;
        }
        else
        {
            playButton1.sprite = playNotPressed;
        }
    }

    private void handleSunAnimation()
    {
        // Scaled by frame time, so the sun turns 15 degrees per second around z; e.g. a 1/30
        // second frame rotates it by 0.5 degrees.
        sunTransform.Rotate(0, 0, 15.0f * Time.deltaTime);
    }
}
