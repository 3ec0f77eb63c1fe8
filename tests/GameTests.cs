/*
 * Plays the game through Host the way the command-line program does, checking scene, sprites,
 * texts, settings and camera after scripted taps, drags and back presses. Settings live in one
 * file in the working directory, and the engine's objects and input are static. That is why the
 * tests run one at a time and each begins by deleting the settings. start stores a language before
 * the menu is built, and map goes on from there into scene 1.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using TM = TMPro;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the start in example/, as the README runs it, one job a test.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test begins as a first start with no
    /// stored settings.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// With a language stored, the menu is not held behind the forced language window that
    /// firstStartForcesTheLanguageWindow shows.
    /// </summary>
    private static Host start(string language)
    {
        PlayerPrefs.SetString("language", language);
        return new Host();
    }

    private static Host map(string language)
    {
        Host host = start(language);
        host.run("tap play");
        Assert.Equal(1, host.scene);
        return host;
    }

    /// <summary>
    /// Throws when the object, its SpriteRenderer or its sprite is missing.
    /// </summary>
    private static string sprite(Host host, string name) => host.find(name).GetComponent<SpriteRenderer>().sprite.name;

    private static TM.TextMeshPro text(Host host, string name) => host.find(name).GetComponent<TM.TextMeshPro>();

    private static bool shown(Host host, string name) => host.find(name).activeInHierarchy;

    [Fact]
    public void firstStartForcesTheLanguageWindow()
    {
        // No language is stored here. Taps on play, settings, credit and flag change nothing
        // visible, while music and sound still toggle off. Back quits with the window still shown.
        Host host = new Host();
        foreach (string name in new[] { "play", "settings", "credit", "flag", "music", "sound" })
        {
            host.run("tap " + name);
        }
        Assert.Equal(0, host.scene);
        Assert.True(shown(host, "languages"));
        Assert.False(shown(host, "credits"));
        Assert.Equal("musicOFF", sprite(host, "music"));
        Assert.Equal("soundOFF", sprite(host, "sound"));
        Assert.Equal("the game quit\n", host.run("back"));
        Assert.True(shown(host, "languages"));
    }

    [Fact]
    public void chosenLanguageIsShownAndKept()
    {
        // Each row gives the button tapped, the flag sprite expected, and the secondary font's
        // name, with null meaning none.
        foreach (string[] choice in new[] { new[] { "sp", "es", "espana" }, new[] { "ru", "ru", "russia" }, new[] { "tl", "tl", "tl" }, new[] { "de", "de", "de" }, new[] { "pl", "pl", null } })
        {
            PlayerPrefs.DeleteAll();
            Host host = new Host();
            host.run("tap " + choice[0]);
            // Checked three times: right after choosing, after going to the map and back, and
            // twice more from a fresh Host that has only the stored settings.
            for (int pass = 0; pass < 3; pass++)
            {
                Assert.False(shown(host, "languages"));
                Assert.Equal(choice[1], sprite(host, "flag"));
                Assert.Equal(choice[0] + "1", sprite(host, "play"));
                Assert.Equal(new TextLoader(choice[0]).SELECT_LANGUAGE, text(host, "selectLanguage").text);
                Assert.Equal(choice[2], GameManager.getInstance.secondaryFont?.name);
                // Back from the map first, then at the next start.
                if (pass == 0)
                {
                    host.run("tap play");
                    host.run("back");
                }
                else
                {
                    host = new Host();
                }
            }
        }
        // The language file is read with its non-ASCII letters intact.
        Assert.Equal("Wybierz język", new TextLoader("pl").SELECT_LANGUAGE);
    }

    [Fact]
    public void musicToggles()
    {
        Host host = start("gb");
        Assert.True(GameManager.getInstance.menuMusic.isPlaying);
        host.run("tap music");
        Assert.False(GameManager.getInstance.menuMusic.isPlaying);
        // A fresh Host reads the stored setting, so the music stays silent and the button keeps
        // its off sprite.
        host = new Host();
        Assert.False(GameManager.getInstance.menuMusic.isPlaying);
        Assert.Equal("musicOFF", sprite(host, "music"));
        host.run("tap music");
        Assert.True(GameManager.getInstance.menuMusic.isPlaying);
        Assert.Equal("musicON", sprite(host, "music"));
    }

    [Fact]
    public void clickPlaysOnlyWhileSoundIsOn()
    {
        Host host = start("gb");
        host.run("tap sound");
        host = new Host();
        Assert.Equal("soundOFF", sprite(host, "sound"));
        // With sound off, the flag tap never starts the click source. Only Play sets isPlaying, so
        // the later true comes from the second flag tap.
        host.run("tap flag");
        Assert.False(GameManager.getInstance.clickSound.isPlaying);
        host.run("tap sound");
        host.run("tap flag");
        Assert.True(GameManager.getInstance.clickSound.isPlaying);
    }

    [Fact]
    public void anyTapClosesTheCredits()
    {
        Host host = start("pl");
        host.run("tap credit");
        Assert.StartsWith("Wersja 1.0\nProdukcja", text(host, "info").text);
        // While the credits are open, the music tap only closes them, so the setting stays on.
        host.run("tap music");
        Assert.False(shown(host, "credits"));
        Assert.True(GameManager.getInstance.SETTING_MUSIC_ENABLED);
    }

    [Fact]
    public void settingsLoadsSceneThreeAfterTheFade()
    {
        Host host = start("gb");
        // A press with no release, then four empty frames, half a second in all, is too soon for
        // the load. The further second of idle lets the fade reach full cover and the load run.
        host.frame(Camera.main.WorldToScreenPoint(host.find("settings").transform.position), true, true, false);
        for (int i = 0; i < 4; i++)
        {
            host.frame(Input.mousePosition, false, false, false);
        }
        Assert.Equal(0, host.scene);
        host.idle();
        Assert.Equal(3, host.scene);
    }

    [Fact]
    public void playLoadsTheMapOnlyWhenReleasedOnIt()
    {
        Host host = start("gb");
        // Released far from play, so the press does not load the map and the button is back to its
        // first sprite.
        host.run("drag 512 280 300 700");
        Assert.Equal(0, host.scene);
        Assert.Equal("gb1", sprite(host, "play"));
        // While held, play shows its pressed sprite. map then starts a fresh Host.
        host.frame(new Vector3(512, 280, 0), true, true, false);
        Assert.Equal("gb2", sprite(host, "play"));
        map("gb");
    }

    [Fact]
    public void backClosesTheLanguagesThenTheCreditsThenQuits()
    {
        Host host = start("gb");
        host.run("tap flag");
        host.run("back");
        Assert.False(shown(host, "languages"));
        host.run("tap credit");
        host.run("back");
        Assert.False(shown(host, "credits"));
        Assert.Equal("the game quit\n", host.run("back"));
    }

    [Fact]
    public void sunTurnsFifteenDegreesASecond()
    {
        // The constructor's idle is one second of 0.1 s frames, so this is the turn for one
        // second, to three decimals.
        Assert.Equal(15, start("gb").find("sun").transform.eulerAngles.z, 3);
    }

    [Fact]
    public void mapTextsFollowTheLanguage()
    {
        Assert.Equal("Mountains", text(map("gb"), "mountainsText").text);
        // Each row gives the language, then the expected font name, style and size of bonusInfo. A
        // size of 0 and the font "default" are what label() leaves, so those languages leave them
        // as built.
        foreach (string[] language in new[] { new[] { "tl", "tl", "Bold", "0" }, new[] { "de", "de", "Normal", "0" }, new[] { "ru", "russia", "Normal", "5" }, new[] { "it", "default", "Normal", "0" } })
        {
            TextLoader texts = new TextLoader(language[0]);
            Host host = map(language[0]);
            Assert.Equal(texts.WORLD_MOUNTAINS, text(host, "mountainsText").text);
            Assert.Equal(texts.INFO_BONUS, text(host, "bonusInfo").text);
            TM.TextMeshPro info = text(host, "bonusInfo");
            Assert.Equal(language[1], info.font.name);
            Assert.Equal(language[2], info.fontStyle.ToString());
            Assert.Equal(float.Parse(language[3]), info.fontSize);
        }
        Assert.Equal("ГОРЫ", new TextLoader("ru").WORLD_MOUNTAINS);
    }

    [Fact]
    public void draggingEmptySpaceMovesTheCameraWithinItsClamp()
    {
        Host host = map("gb");
        // Dragging toward the lower left moves the camera up and to the right.
        host.run("drag 700 700 500 600");
        Assert.Equal(2, Camera.main.transform.position.x, 3);
        Assert.Equal(1, Camera.main.transform.position.y, 3);
        // This long drag runs into the clamp, so the camera stops at (-1.6, 0).
        host.run("drag 100 100 1000 700");
        Assert.Equal(-1.6f, Camera.main.transform.position.x, 3);
        Assert.Equal(0, Camera.main.transform.position.y, 3);
        // With the camera at (-1.6, 0), the pointer maps from about (-2.81, -1.0) to (-3.0, -1.1).
        // Both ends fall inside the mountains box of 2 by 1.5 at (-3, -1), so the camera does not
        // move. The close tap follows.
        host.run("drag 383 277 363 267");
        Assert.Equal(-1.6f, Camera.main.transform.position.x, 3);
        Assert.Equal(0, Camera.main.transform.position.y, 3);
        host.run("tap close");
        // Two leftward drags of 1000 px each leave the camera at 9.2 at the right.
        host.run("drag 1000 700 0 700");
        host.run("drag 1000 700 0 700");
        Assert.Equal(9.2f, Camera.main.transform.position.x, 3);
    }

    [Fact]
    public void worldsOpenTheirLevelWindow()
    {
        // The city is the third world, so it shows four open levels. With nothing stored,
        // mountains shows one and forest none, and bonus opens all ten.
        PlayerPrefs.SetInt("world3", 4);
        Host host = map("gb");
        foreach (string[] world in new[] { new[] { "mountains", "MOUNTAINS", "1" }, new[] { "city", "CITY", "4" }, new[] { "forest", "FOREST", "0" }, new[] { "bonus", "BONUS", "10" } })
        {
            host.run("tap " + world[0]);
            Assert.True(shown(host, "levelWindow"));
            Assert.False(shown(host, "worlds"));
            Assert.Equal(world[1], text(host, "title").text);
            int open = int.Parse(world[2]);
            Assert.All(Enumerable.Range(1, 10), n => Assert.Equal(n <= open ? "levelOpen" : "levelLocked", sprite(host, "level" + n)));
            host.run("tap close");
        }
        // With the camera at the origin, docks at (0, 1.5) sits at screen y 544. A move of 10 px
        // stays inside its box.
        Vector3 docks = Camera.main.WorldToScreenPoint(host.find("docks").transform.position);
        host.frame(docks, true, true, false);
        host.frame(docks + new Vector3(10, 0, 0), false, true, false);
        Assert.Equal(0.9f, host.find("docks").transform.localScale.x);
        // At y 700 the pointer is 156 px, about 1.46 units, above the centre of docks. That is
        // past the box's half-height of 0.75, so the pressed look ends.
        host.frame(new Vector3(docks.x, 700, 0), false, true, false);
        Assert.Equal(1, host.find("docks").transform.localScale.x);
    }

    [Fact]
    public void closeAndBackLeaveTheInnermostLayerFirst()
    {
        Host host = map("gb");
        host.run("tap docks");
        host.run("tap close");
        Assert.False(shown(host, "levelWindow"));
        Assert.True(shown(host, "worlds"));
        Assert.True(shown(host, "back"));
        host.run("tap docks");
        // Nothing here opens the popup, so the test shows it directly. Back then closes layers
        // from the inside out: popup, level window, then the map.
        host.find("popup").SetActive(true);
        host.run("back");
        Assert.False(shown(host, "popup"));
        Assert.True(shown(host, "levelWindow"));
        host.run("back");
        Assert.False(shown(host, "levelWindow"));
        Assert.Equal(1, host.scene);
        host.run("back");
        Assert.Equal(0, host.scene);
    }

    [Fact]
    public void backButtonSitsInsideTheRightEdge()
    {
        Host host = map("gb");
        host.run("drag 700 700 500 700");
        GameObject back = host.find("back");
        float rightEdge = back.transform.position.x + back.GetComponent<SpriteRenderer>().bounds.extents.x;
        // 4.8 is half the view's width, 3.6 × 1024/768. The button is parented to the camera, so
        // this holds after the drag. The edge is its x plus the 0.5 half-width given to its
        // sprite.
        Assert.Equal(Camera.main.transform.position.x + 4.8f - 0.25f, rightEdge, 3);
    }
}
