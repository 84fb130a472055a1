/*
 * Plays the game end to end, one job per test. Each test opens a fresh GameRun, usually enters a
 * level through Enter, and then sends hit, aim, key, wait and other commands. Results are read
 * from scene objects, from singletons such as GameControllerScript and LevelController, from
 * PlayerPrefs, and from the console lines the game writes, such as "[sound] ..." and "[analytics]
 * ...". The progress codes hold stars and a time for each level, with levels split by ';' and
 * episodes by '*'.
 */
using Lean.Localization;
using PicoGames.QuickRopes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of shared/GUIDE.md, played through the start's scenes and commands.</summary>
public class JobTests
{
    [Fact]
    public void StartReadsProgressAndOpensTheMenu()
    {
        using GameRun run = new GameRun("2:10;0:0;0:0*0:0");
        // Index 1 is the menu scene that startup moves on to; the home and escape paths in later
        // tests return to it as well.
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal("F,F,E", run.Sprites("E1Level1"));
        Assert.True(run["E1Level2"].transform.Find("Available").gameObject.activeSelf);
        Assert.Equal("2/9", run["Episode1Stars"].GetComponent<Text>().text);
        Assert.False(run["Fader"].GetComponent<Renderer>().enabled);
        Assert.Equal(1, run.Count("[sound] MenuTheme"));
        Assert.Contains("[analytics] StartApp platform=LinuxPlayer", run.Output);
        Assert.Equal("English", LeanLocalization.CurrentLanguage);
    }

    [Fact]
    public void ProgressLastsToTheNextRun()
    {
        // The first run is disposed before the second one opens, so the console is restored and
        // the prefs file it saved is the one the null-progress run reads.
        using (GameRun first = new GameRun("0:0;0:0;0:0*0:0"))
        {
            first.Enter(1, 1);
            // Two stars and then the catcher, followed by a 6.5 s wait so the win completes and
            // progress is saved before the run ends.
            first.Do("hit Candy Star1", "hit Candy Star2", "hit Candy CandyCatcher", "wait 6.5");
        }
        using GameRun next = new GameRun(null);
        Assert.Equal(2, GameRun.Game.episodes[0].levels[0].stars);
        Assert.Equal("F,F,E", next.Sprites("E1Level1"));
        Assert.True(next["E1Level2"].transform.Find("Available").gameObject.activeSelf);
        // Only level 2 opens from level 1's stars; level 3 stays locked, and so does episode 2.
        Assert.True(next["E1Level3"].transform.Find("Locked").gameObject.activeSelf);
        Assert.True(next["Episode2Locked"].activeSelf);
    }

    [Fact]
    public void PointingAtAnEpisodeShowsItsLevels()
    {
        using GameRun run = new GameRun();
        // The short wait gives the game frames to react to the aim before the panel is checked.
        run.Do("aim Episode1Icon", "wait 0.1");
        Assert.True(run["Episode1Levels"].activeSelf);
        run.Do("aim Episode2Icon", "wait 0.1");
        // Aiming at another episode hides the first episode's panel, so only one panel shows at a
        // time.
        Assert.False(run["Episode1Levels"].activeSelf);
        Assert.True(run["Episode2Levels"].activeSelf);
    }

    [Fact]
    public void PressingAnOpenedLevelLoadsIt()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        // Enter plays a single teleport sound, instantiates the level prefab as a clone, moves the
        // camera rig to (0, 0, -3), and sets the panorama and skybox for episode 1 level 1.
        Assert.Equal(1, run.Count("[sound] Teleport"));
        Assert.Equal("Level1(Clone)", GameRun.Game.loadedLevel.name);
        Assert.Equal(new Vector3(0f, 0f, -3f), run["CameraRig"].transform.position);
        Assert.Equal("Panoramas/E1L1", run["Panorama"].GetComponent<Renderer>().material.mainTexture.name);
        Assert.Equal("Sky1", run["Sky"].GetComponent<Skybox>().material.name);
        Assert.Equal(1, run.Count("[sound] Episode1Theme"));
        // The fader is off again once Enter's one-second wait has passed.
        Assert.False(run["Fader"].GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void CandyTouchingAStarCollectsIt()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        // Both stars count even though Star3 is hit with no wait in between. The coin sound steps
        // up with each star, Coin1 then Coin2, and carriage returns are stripped so the multi-line
        // match also holds on Windows line ends.
        run.Do("hit Candy Star1", "hit Candy Star3", "wait 0.1");
        Assert.True(run.Gone("Star1"));
        Assert.Equal(2, LevelController.instance.starsCollected);
        Assert.Contains("[sound] Coin1\nGot Star\n[sound] Coin2", run.Output.Replace("\r", ""));
    }

    [Fact]
    public void CatcherJoinsTheCandyWithARope()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        run.Do("hit Candy CatcherZone", "wait 0.1");
        Transform rope = run["Rope(Clone)"].transform;
        // The rope's first link is jointed to the candy, and its last link, found by childCount -
        // 1, is jointed to the catcher.
        Assert.Equal(run["Candy"].GetComponent<Rigidbody>(), rope.Find("Link_[0]").GetComponent<ConfigurableJoint>().connectedBody);
        Assert.Equal(run["Catcher"].GetComponent<Rigidbody>(), rope.Find("Link_[" + (rope.childCount - 1) + "]").GetComponent<ConfigurableJoint>().connectedBody);
        Assert.Equal(1, run.Count("[sound] Catch"));
    }

    [Fact]
    public void SpiderCrawlsDownAndKillsTheCandy()
    {
        using GameRun run = new GameRun("1:5;0:0;0:0*0:0");
        run.Enter(1, 2);
        // The candy is still alive after 2 s; by 3 s the spider has reached it, both are gone, and
        // one destroy line has been written.
        run.Do("hit Candy SpiderZone", "wait 2");
        Assert.False(run.Gone("Candy"));
        run.Do("wait 1");
        Assert.True(run.Gone("Candy"));
        Assert.True(run.Gone("Spider"));
        Assert.Equal(1, run.Count("Destroy candy"));
    }

    [Fact]
    public void TheActionCutsTheAimedRope()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        // Aiming at Link_[3] and pressing the action cuts it, which removes its joint and marks
        // the rope renderer broken. RopeBreak may sound more than once, so the check only asks for
        // at least one.
        run.Do("hit Candy CatcherZone", "wait 0.1", "aim Link_[3]", "key Mouse0", "wait 0.1");
        Assert.Null(run["Link_[3]"].GetComponent<CharacterJoint>());
        Assert.True(run["Rope(Clone)"].GetComponent<RopeRenderer>().isBroken);
        Assert.True(run.Count("[sound] RopeBreak") >= 1);
    }

    [Fact]
    public void PendulumHoldsAndThrowsTheCandy()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        // After 1.2 s on the tip, the candy is kinematic and sits exactly at the tip. The action
        // then removes the pivot and releases the candy with some speed.
        run.Do("hit Candy PendulumTip", "wait 1.2");
        Rigidbody candy = run["Candy"].GetComponent<Rigidbody>();
        Assert.True(candy.isKinematic);
        Assert.Equal(run["PendulumTip"].transform.position, candy.transform.position);
        run.Do("aim PendulumTip", "key Mouse0", "wait 0.1");
        Assert.True(run.Gone("PendulumPivot"));
        Assert.False(candy.isKinematic);
        Assert.True(candy.velocity.magnitude > 0.1f);
    }

    [Fact]
    public void HazardBreaksTheCandy()
    {
        using GameRun run = new GameRun("1:5;0:0;0:0*0:0");
        run.Enter(1, 2);
        // On level 2, hitting the wall swaps the candy for a broken clone and plays the crack
        // sound, the lose sound and the catcher's sad animation, each exactly once.
        run.Do("hit Candy Wall", "wait 0.1");
        Assert.True(run.Gone("Candy"));
        Assert.False(run.Gone("BrokenCandy(Clone)"));
        Assert.Equal(1, run.Count("[sound] CandyCracked"));
        Assert.Equal(1, run.Count("[animation] CandyCatcher: SadAnimation"));
        Assert.Equal(1, run.Count("[sound] Lose"));
    }

    [Fact]
    public void EatenCandyWinsAndLoadsTheNextLevel()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        // One star and then the catcher: the result screen shows one filled star of three and
        // level number 1. 6.5 s later level 2 loads, and the saved code starts with one star for
        // level 1.
        run.Do("hit Candy Star2", "hit Candy CandyCatcher", "wait 0.1");
        Assert.Equal(1, run.Count("Ate candy"));
        Assert.True(run["ResultScreen"].activeSelf);
        Assert.Equal("F,E,E", run.Sprites("ResultScreen"));
        Assert.Equal("1", run["ResultLevel"].GetComponent<Text>().text);
        run.Do("wait 6.5");
        Assert.Equal("Level2(Clone)", GameRun.Game.loadedLevel.name);
        Assert.StartsWith("1:", PlayerPrefs.GetString("ProgressCode"));
    }

    [Fact]
    public void InGameMenuButtons()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        // Restart after a win: within 7 s the result screen closes and level 1 reloads as a new
        // clone.
        run.Do("hit Candy CandyCatcher", "wait 0.1", "aim RestartButton", "key Mouse0", "wait 7");
        Assert.False(run["ResultScreen"].activeSelf);
        Assert.Equal("Level1(Clone)", GameRun.Game.loadedLevel.name);

        // The store declines the purchase here, so noAds stays off and the button stays. The 2.1 s
        // wait lets the purchase answer arrive.
        run.Do("aim NoAdsButton", "key Mouse0", "wait 2.1");
        Assert.Contains("Purchase failed: full_game, PaymentDeclined", run.Output);
        Assert.False(GameRun.Game.noAds);
        Assert.True(run["NoAdsButton"].activeSelf);

        // Skip plays a video that finishes, and this fills all three stars on the result screen.
        run.Do("aim SkipButton", "key Mouse0", "wait 0.1");
        Assert.Contains("[analytics] SkipVideo result=finished", run.Output);
        Assert.Equal("F,F,F", run.Sprites("ResultScreen"));

        // Home unloads the level and returns to menu scene 1.
        run.Do("aim HomeButton", "key Mouse0", "wait 1");
        Assert.True(GameRun.Game.loadedLevel == null);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void LookDownMenuFollowsYawAndFadesIn()
    {
        using GameRun run = new GameRun();
        Transform head = run["MainCamera"].transform;
        CanvasGroup menu = run["GameMenu"].GetComponent<CanvasGroup>();
        Assert.Equal(0f, menu.alpha);
        // Pitch 45° gives half alpha and 80° gives full alpha, so the menu fades in as the head
        // looks down. With head yaw 90 the menu's yaw reads 30, checked to one decimal.
        head.rotation = Quaternion.Euler(45f, 0f, 0f);
        run.Do("wait 0.1");
        Assert.Equal(0.5f, menu.alpha, 2);
        head.rotation = Quaternion.Euler(80f, 90f, 0f);
        run.Do("wait 0.1");
        Assert.Equal(1f, menu.alpha);
        Assert.Equal(30f, run["GameMenu"].transform.eulerAngles.y, 1);
    }

    [Fact]
    public void Keys()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        GameObject first = GameRun.Game.loadedLevel;
        // R reloads the level. The first instance is destroyed, and a destroyed Unity object
        // compares equal to null; a new clone then loads.
        run.Do("key R", "wait 1");
        Assert.True(first == null);
        Assert.Equal("Level1(Clone)", GameRun.Game.loadedLevel.name);
        // Escape in a level goes to the menu, while Escape in the menu quits.
        run.Do("key Escape", "wait 1");
        Assert.True(GameRun.Game.loadedLevel == null);
        Assert.Equal(1, Application.loadedLevel);
        // Shift+0 sets every level to three stars and time 0, and Shift+9 clears all progress.
        run.Do("key LeftShift Alpha0", "wait 0.1");
        Assert.Equal("3:0;3:0;3:0*3:0", PlayerPrefs.GetString("ProgressCode"));
        run.Do("key LeftShift Alpha9", "wait 0.1");
        Assert.Equal("0:0;0:0;0:0*0:0", PlayerPrefs.GetString("ProgressCode"));
        run.Do("key Escape");
        Assert.True(Host.quit);
    }

    [Fact]
    public void EscapeOnAndroidVrOpensTheQuitDialogOnAShortPress()
    {
        using GameRun run = new GameRun(platform: RuntimePlatform.Android, vr: true);
        run.Do("key Escape", "wait 0.1");
        Assert.False(Host.quit);
        Assert.Equal(1, run.Count("[ovr] ConfirmQuit"));
    }

    [Fact]
    public void BubbleMakesTheCandyFloat()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        Rigidbody candy = run["Candy"].GetComponent<Rigidbody>();
        // The sent messages switch the candy between floating (no gravity, constant force on, drag
        // 0.98) and falling (gravity on, force off, drag 0.5).
        run.Do("send Candy BubbleCathed");
        Assert.False(candy.useGravity);
        Assert.True(run["Candy"].GetComponent<ConstantForce>().enabled);
        Assert.Equal(0.98f, candy.drag);
        run.Do("send Candy BubbleReleased");
        Assert.True(candy.useGravity);
        Assert.False(run["Candy"].GetComponent<ConstantForce>().enabled);
        Assert.Equal(0.5f, candy.drag);
    }

    [Fact]
    public void TutorialHintsFadeWithProgress()
    {
        using (GameRun run = new GameRun())
        {
            // On a fresh start, after 1.5 s the touch hand is shown with the touchpad at full
            // alpha. 6.1 s into level 1, the hand animation has played twice.
            run.Do("wait 1.5");
            Assert.True(run["TouchHand"].activeSelf);
            Assert.Equal(1f, run["Touchpad"].GetComponent<Image>().color.a);
            run.Enter(1, 1);
            run.Do("wait 6.1");
            Assert.Equal(2, run.Count("[animation] Hand: HandAnimation"));
        }
        using (GameRun run = new GameRun("1:5;0:0;0:0*0:0"))
        {
            // With level 1 done, the hand is gone and the touchpad is half faded; with two levels
            // done, the touchpad is hidden.
            run.Do("wait 1.5");
            Assert.False(run["TouchHand"].activeSelf);
            Assert.Equal(0.5f, run["Touchpad"].GetComponent<Image>().color.a);
        }
        using (GameRun run = new GameRun("1:5;1:5;0:0*0:0"))
        {
            Assert.False(run["Touchpad"].activeSelf);
        }
    }

    [Fact]
    public void ControlMapperListsHeldKeysAndAxes()
    {
        using GameRun run = new GameRun();
        // Keys can be held by adding them to Host.keys directly. The mapper lists held keys first,
        // then axes with their values, one per line.
        run.Do("axis Mouse X 0.5");
        Host.keys.Add(KeyCode.R);
        run.Do("wait 0.1");
        Assert.Equal("R\nMouse X = 0.5", run["ControlMapper"].GetComponent<Text>().text);
    }

    [Fact]
    public void TestPurchaseButtonReachesTheStore()
    {
        using GameRun run = new GameRun();
        // One "[gui] False" line is logged at start, and a click at screen point (100, 980)
        // reaches the purchase button.
        Assert.Equal(1, run.Count("[gui] False"));
        run.Do("mouse 100 980", "key Mouse0");
        Assert.Contains("Purchase failed: full_game, PaymentDeclined", run.Output);
    }

    [Fact]
    public void LevelEditorPlaysALevelAlone()
    {
        using GameRun run = new GameRun("", "LevelEditor");
        Assert.Equal(new Vector3(0f, 0f, -3f), run["CameraRig"].transform.position);
        run.Do("hit Candy DeathZone", "wait 0.1");
        Assert.False(run.Gone("BrokenCandy(Clone)"));
        Assert.Equal(1, run.Count("[animation] CandyCatcher: SadAnimation"));
        Assert.Equal(0, run.Count("[sound] Lose"));
        run.Do("send LevelEditor RestartLevel", "wait 0.1");
        Assert.True(run.Gone("BrokenCandy(Clone)"));
        Assert.False(run.Gone("Candy"));
    }

    [Fact]
    public void PointerFollowsTheHeadTheTouchOrTheHand()
    {
        using (GameRun run = new GameRun())
        {
            // On desktop without VR, the controller points where the camera looks.
            run.Do("aim Episode2Icon", "wait 0.1");
            Assert.Equal(run["MainCamera"].transform.forward, run["Controller"].transform.forward);
        }
        using (GameRun run = new GameRun(platform: RuntimePlatform.Android))
        {
            // On Android, a touch at screen centre presses the level button. Later, the touch at
            // (830, 668) made while aiming at the candy cuts Link_[3].
            run.Do("aim Episode1Icon", "wait 0.1", "aim E1Level1", "wait 0.1", "touch 960 540", "wait 0.1", "touch", "wait 1");
            run.Do("hit Candy CatcherZone", "wait 0.1", "aim Candy", "touch 830 668", "wait 0.1");
            Assert.Null(run["Link_[3]"].GetComponent<CharacterJoint>());
            Vector3 oneFinger = run["Controller"].transform.forward;
            // With two touches down, the pointer keeps the one-finger direction to within 0.001.
            run.Do("touch", "touch 730 668", "touch 930 668", "wait 0.1");
            Assert.True(Vector3.Distance(oneFinger, run["Controller"].transform.forward) < 0.001f);
        }
        using (GameRun run = new GameRun(platform: RuntimePlatform.WindowsPlayer, vr: true))
        {
            // With VR on Windows, the right hand sets the controller: yawed -90°, it faces -X
            // whatever was aimed before.
            run.Do("aim Episode2Icon", "hand RightHand 0 -90 0", "wait 0.1");
            Assert.Equal(new Vector3(-1f, 0f, 0f), run["Controller"].transform.forward);
        }
    }
}
