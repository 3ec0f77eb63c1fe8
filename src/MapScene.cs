/*
 * Runs the world map: the object this script is on is dragged around as the view, presses on world
 * buttons give pressed feedback, and a release over a world opens the level selection window for
 * it. handleTouch is called from onUpdate and works in one of two modes, chosen by
 * levelSelectionOpened. On the map it handles press, drag and release, while the window is open it
 * only reacts to the close button. LateUpdate then clamps whatever position the drag produced.
 * Back handling unwinds the popup, then the window, then leaves the scene through SceneAnimator,
 * and Awake localizes the world labels and places the back button from GameManager's screen half
 * width.
 */
using UnityEngine;
using TM = TMPro;

///<summary>
/// Handles map scene.
///</summary>
public class MapScene : BaseScene
{
    public LevelSelectionWindow levelSelectionWindow;
    public GameObject worldsLayer;
    /// <summary>
    /// handleTouch routes a hit to one of these by the hit collider's name, so a collider named
    /// "docks" drives docks, and so on.
    /// </summary>
    public WorldTextButton mountains, docks, city, forest, snowland, bonus;
    public TM.TextMeshPro mountainsText, docksText, cityText, forestText, snowlandText, bonusText, bonusInfoText;
    public GameObject popup;
    public GameObject backButton;

    private GameManager gameManager;
    /// <summary>
    /// Converts screen pixels to world units while dragging, so a 100 pixel finger move scrolls the
    /// view by 1 unit.
    /// </summary>
    private float mouseSensitivity = 0.01f;
    private Vector3 lastPosition;
    /// <summary>
    /// True while the level or bonus window is shown; it switches handleTouch to its window-only
    /// branch and makes back close the window instead of leaving.
    /// </summary>
    private bool levelSelectionOpened;
    private float xCameraOffset;

    private void Awake()
    {
        // Must come first: the camera offset, the label setup and the back button placement below
        // all read gameManager.
        gameManager = GameManager.getInstance;
        // Shifts the horizontal scroll limits by how far the half width differs from 6.4; e.g.
        // half width 5.4 gives 1, so LateUpdate allows x from -1 to 8.6, while 7.4 gives -1 and a
        // range of 1 to 6.6.
        xCameraOffset = 6.4f - gameManager.screenHalfWidth;
        initText();
        adjustBackButton();
    }

    public override void onUpdate()
    {
        handleTouch();
    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update of the frame, so this bound applies to the position
        // left by that frame's drag; x stays within the span set in Awake and y within 0 to 3.
        Vector3 pos = transform.position;
        pos.x = Mathf.Clamp(pos.x, -xCameraOffset, 7.6f + xCameraOffset);
        pos.y = Mathf.Clamp(pos.y, 0f, 3f);
        transform.position = pos;
    }

    public override void onBackButtonPressed()
    {
        // Back closes the innermost layer first: the popup, then the level window, and only on the
        // bare map does it leave the scene.
        if (popup.activeSelf)
        {
            popup.SetActive(false);
        }
        else if (levelSelectionOpened)
        {
            hideLevelSelectionWindow();
        }
        else
        {
            // Same exit as the on-screen back button handled in handleTouch.
            SceneAnimator.loadLevel(0, 0.5f, 0.5f, Color.black);
        }
    }

    public override void onStart()
    {
    }

    private void adjustBackButton()
    {
        var position = backButton.transform.localPosition;
        // Puts the sprite's right edge 0.25 units inside the screen half width; e.g. half width
        // 6.4 and a sprite half width of 0.5 give x = 5.65. Only x changes; y and z keep their
        // scene values.
        position.x = gameManager.screenHalfWidth - backButton.GetComponent<SpriteRenderer>().bounds.extents.x-0.25f;
        backButton.transform.localPosition = position;
    }

    public void initText()
    {
        // For "gb" nothing is touched, so the labels keep the text and font set in the scene;
        // every other language gets its strings from the text loader below, and only "tl", "sp",
        // "de" and "ru" also switch font.
        if (gameManager.SETTING_LANGUAGE != "gb")
        {
            // "tl" also makes every label bold, on top of the font change.
            if (gameManager.SETTING_LANGUAGE == "tl")
            {
                TM.TextMeshProFont secondaryFont = gameManager.secondaryFont;
                mountainsText.font = secondaryFont;
                docksText.font = secondaryFont;
                cityText.font = secondaryFont;
                snowlandText.font = secondaryFont;
                forestText.font = secondaryFont;
                bonusText.font = secondaryFont;
                bonusInfoText.font = secondaryFont;
                mountainsText.fontStyle = TM.FontStyles.Bold;
                docksText.fontStyle = TM.FontStyles.Bold;
                cityText.fontStyle = TM.FontStyles.Bold;
                snowlandText.fontStyle = TM.FontStyles.Bold;
                forestText.fontStyle = TM.FontStyles.Bold;
                bonusText.fontStyle = TM.FontStyles.Bold;
                bonusInfoText.fontStyle = TM.FontStyles.Bold;
            }
            if (gameManager.SETTING_LANGUAGE == "sp" || gameManager.SETTING_LANGUAGE == "de")
            {
                TM.TextMeshProFont secondaryFont = gameManager.secondaryFont;
                mountainsText.font = secondaryFont;
                docksText.font = secondaryFont;
                cityText.font = secondaryFont;
                snowlandText.font = secondaryFont;
                forestText.font = secondaryFont;
                bonusText.font = secondaryFont;
                bonusInfoText.font = secondaryFont;
            }
            if (gameManager.SETTING_LANGUAGE == "ru")
            {
                TM.TextMeshProFont secondaryFont = gameManager.secondaryFont;
                mountainsText.font = secondaryFont;
                docksText.font = secondaryFont;
                cityText.font = secondaryFont;
                snowlandText.font = secondaryFont;
                forestText.font = secondaryFont;
                bonusText.font = secondaryFont;
                bonusInfoText.font = secondaryFont;
                // Only Russian shrinks the bonus info label, to size 5.
                bonusInfoText.fontSize = 5;
            }
            // Runs for every non-"gb" language, including those with no font change above, such as
            // "pl" or "it".
            var textLoader = gameManager.getTextLoader();
            mountainsText.text = textLoader.WORLD_MOUNTAINS;
            docksText.text = textLoader.WORLD_DOCKS;
            cityText.text = textLoader.WORLD_CITY;
            snowlandText.text = textLoader.WORLD_SNOWLAND;
            forestText.text = textLoader.WORLD_FOREST;
            bonusText.text = textLoader.WORLD_BONUS;
            bonusInfoText.text = textLoader.INFO_BONUS;
        }
    }

    public void onZoomAnimationFinished()
    {
        // Destroying the Animator, rather than disabling it, ends the zoom for good; the main
        // camera size is then fixed at 3.6.
        Destroy(GetComponent<Animator>());
        Camera.main.orthographicSize = 3.6f;
    }

    private void displayLevelSelectionWindow(int maxEnabledLevel, int worldID)
    {
        // Deactivating the back button and the worlds layer also disables their colliders, so taps
        // on the window can't reach the world buttons behind it. The flag set last switches
        // handleTouch to the window branch from the next update.
        backButton.SetActive(false);
        worldsLayer.SetActive(false);
        levelSelectionWindow.displayLevels(maxEnabledLevel, worldID);
        levelSelectionWindow.gameObject.SetActive(true);
        levelSelectionOpened = true;
    }

    private void displayBonusWindow()
    {
        // Same layering as displayLevelSelectionWindow, but the window is filled through
        // displayBonus instead of a world's levels.
        backButton.SetActive(false);
        worldsLayer.SetActive(false);
        levelSelectionWindow.displayBonus();
        levelSelectionWindow.gameObject.SetActive(true);
        levelSelectionOpened = true;
    }

    private void hideLevelSelectionWindow()
    {
        // Reverses both display methods, bringing back the map's colliders and handleTouch's map
        // branch.
        backButton.SetActive(true);
        worldsLayer.SetActive(true);
        levelSelectionWindow.gameObject.SetActive(false);
        levelSelectionOpened = false;
    }

    private void handleTouch()
    {
        // Map mode: press, hold and release are checked separately, and all three can run in the
        // same frame.
        if (!levelSelectionOpened)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Sets the drag baseline for the hold step below; without it the first drag frame
                // would jump by the distance since the previous touch.
                lastPosition = Input.mousePosition;
                Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector2 touchPos = new Vector2(point.x, point.y);
                // A ray with zero direction only tests the touch point itself, giving the collider
                // under the finger, if any.
                RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
                if (hit.collider != null)
                {
                    // A press only gives feedback and a click sound; the window opens on release
                    // further down.
                    switch (hit.collider.name)
                    {
                        case "mountains":
                            mountains.onFingerPressed();
                            gameManager.playButtonClickSound();
                            break;
                        case "docks":
                            docks.onFingerPressed();
                            gameManager.playButtonClickSound();
                            break;
                        case "forest":
                            forest.onFingerPressed();
                            gameManager.playButtonClickSound();
                            break;
                        case "city":
                            city.onFingerPressed();
                            gameManager.playButtonClickSound();
                            break;
                        case "snowland":
                            snowland.onFingerPressed();
                            gameManager.playButtonClickSound();
                            break;
                        case "bonus":
                            bonus.onFingerPressed();
                            gameManager.playButtonClickSound();
                            break;
                        case "close":
                            gameManager.playButtonClickSound();
                            hideLevelSelectionWindow();
                            break;
                    }
                }
            }

            if (Input.GetMouseButton(0))
            {
                // Every world button is told about the move, whichever one was pressed.
                mountains.onFingerMoved();
                forest.onFingerMoved();
                docks.onFingerMoved();
                city.onFingerMoved();
                snowland.onFingerMoved();
                bonus.onFingerMoved();

                Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector2 touchPos = new Vector2(point.x, point.y);
                RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
                // The view drags only while the finger is off every collider. lastPosition is not
                // refreshed over one, so movement made there is applied in one step once the
                // finger leaves.
                if (hit.collider == null)
                {
                    var delta = Input.mousePosition - lastPosition;
                    // The screen delta is negated so the map follows the finger: a 200 pixel move
                    // to the right gives -2 units. Horizontal steps are capped at 5 units per
                    // frame; vertical steps are not, but LateUpdate clamps y to 0 to 3.
                    var x  = Mathf.Clamp(delta.x * mouseSensitivity * -1.0f, -5.0f, 5.0f);
                    transform.Translate(x, delta.y * mouseSensitivity * -1.0f, 0.0f);
                    lastPosition = Input.mousePosition;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                // While the popup is open, a release neither opens windows nor resets the world
                // buttons.
                if (!popup.activeSelf)
                {
                    Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    Vector2 touchPos = new Vector2(point.x, point.y);
                    RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
                    if (hit.collider != null)
                    {
                        // Each world passes its own unlocked level count from GameManager together
                        // with its ID, from mountains 1 through forest 5; snowland is 4.
                        switch (hit.collider.name)
                        {
                            case "mountains":
                                displayLevelSelectionWindow(gameManager.world1MaxUnlockedLevel, 1);
                                break;
                            case "docks":
                                displayLevelSelectionWindow(gameManager.world2MaxUnlockedLevel, 2);
                                break;
                            case "city":
                                displayLevelSelectionWindow(gameManager.world3MaxUnlockedLevel, 3);
                                break;
                            case "snowland":
                                displayLevelSelectionWindow(gameManager.world4MaxUnlockedLevel, 4);
                                break;
                            case "forest":
                                displayLevelSelectionWindow(gameManager.world5MaxUnlockedLevel, 5);
                                break;
                            case "bonus":
                                displayBonusWindow();
                                break;
                            // The back button leaves on release, while world buttons only open
                            // windows.
                            case "back":
                                gameManager.playButtonClickSound();
                                SceneAnimator.loadLevel(0, 0.5f, 0.5f, Color.black);
                                break;
                        }
                    }

                    // Resets every world button after any release, hit or miss, so a button the
                    // finger slid off does not stay pressed.
                    mountains.onFingerReleased();
                    forest.onFingerReleased();
                    docks.onFingerReleased();
                    city.onFingerReleased();
                    snowland.onFingerReleased();
                    bonus.onFingerReleased();
                }
            }
        }
        else
        {
            // Window mode: there is no drag and no world button handling; only a press on "close"
            // while the popup is hidden closes the window.
            if (Input.GetMouseButtonDown(0))
            {
                lastPosition = Input.mousePosition;
                Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector2 touchPos = new Vector2(point.x, point.y);
                RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
                if (hit.collider != null)
                {
                    if (!popup.activeSelf)
                    {
                        switch (hit.collider.name)
                        {
                            case "close":
                                gameManager.playButtonClickSound();
                                hideLevelSelectionWindow();
                                break;
                        }
                    }
                }
            }
        }
    }
}
