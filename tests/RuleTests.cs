/*
 * Checks the rules that the jobs rest on by calling game methods directly, reaching private ones
 * through reflection with Call. Tests also set fields, the platform and input state on the
 * singletons between steps. Each test still opens a GameRun, so the scene and singletons exist and
 * the console is captured.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    static object Call(object target, string method, params object[] args)
    {
        // Finds an instance method of any visibility by name and invokes it. GetMethod throws when
        // several overloads share the name, and a missing method returns null, which then fails on
        // Invoke.
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
    }

    [Fact]
    public void ProgressCodeRoundTripsAndSkipsWhatItCannotRead()
    {
        using GameRun run = new GameRun();
        GameControllerScript game = GameRun.Game;
        // A full code round-trips unchanged.
        game.DecodeProgressFromString("3:12;1:40;2:7*1:5");
        Assert.Equal("3:12;1:40;2:7*1:5", Call(game, "CodeProgressToString"));
        // Unreadable entries are skipped and keep what the previous decode set. "2:1" replaces
        // level 1, "bad" and "1:2:3" leave levels 2 and 3 at 1:40 and 2:7, and the missing second
        // episode stays 1:5.
        game.DecodeProgressFromString("2:1;bad;1:2:3");
        Assert.Equal("2:1;1:40;2:7*1:5", Call(game, "CodeProgressToString"));
        // Entries beyond the layout are dropped, both the fourth level "3:3" and the third
        // episode.
        game.DecodeProgressFromString("0:0;0:0;0:0;3:3*0:9*3:3");
        Assert.Equal("0:0;0:0;0:0*0:9", Call(game, "CodeProgressToString"));
    }

    [Fact]
    public void RecountOpensLevelsAndEpisodes()
    {
        using GameRun run = new GameRun();
        GameControllerScript game = GameRun.Game;
        // Decoding alone opens level 2 but neither level 3 nor episode 2.
        game.DecodeProgressFromString("1:0;2:0;0:0*0:0");
        Assert.True(game.episodes[0].levels[1].opened);
        Assert.False(game.episodes[0].levels[2].opened);
        Assert.False(game.episodes[1].opened);
        game.DecodeProgressFromString("1:0;3:0;0:0*0:0");
        // RecountProgress opens episode 2 and sums the totals: stars 1 + 3 = 4, levels done 2, and
        // a maximum of 3 levels × 3 = 9.
        game.RecountProgress();
        Assert.True(game.episodes[1].opened);
        Assert.Equal(4, game.episodes[0].stars);
        Assert.Equal(2, game.episodes[0].levelsDone);
        Assert.Equal(9, game.episodes[0].maxStars);
    }

    [Fact]
    public void BestResultIsKept()
    {
        using GameRun run = new GameRun("1:20;0:0;0:0*0:0");
        GameControllerScript game = GameRun.Game;
        // The chained assignment selects episode 0, level 0.
        game.currentEpisodeNum = game.currentLevelNum = 0;
        LevelController level = LevelController.instance;
        level.starsCollected = 1;
        // A start 10.5 s ago stores bestTime 10, which is whole seconds and beats the saved 20. A
        // slower 30.5 s with the same one star keeps 10, but two stars store 30 with them, so more
        // stars outrank a better time.
        level.startTime = Time.time - 10.5f;
        Call(game, "UpdateCurrentLevelProgress");
        Assert.Equal(10, game.episodes[0].levels[0].bestTime);
        level.startTime = Time.time - 30.5f;
        Call(game, "UpdateCurrentLevelProgress");
        Assert.Equal(10, game.episodes[0].levels[0].bestTime);
        level.starsCollected = 2;
        Call(game, "UpdateCurrentLevelProgress");
        Assert.Equal("2:30;0:0;0:0*0:0", PlayerPrefs.GetString("ProgressCode"));
    }

    [Fact]
    public void CandyDiesOnceAndOnlyAfterItsGraceTime()
    {
        using GameRun run = new GameRun("1:5;0:0;0:0*0:0");
        run.Enter(1, 2);
        // After the candy is moved to (0, 20, 4), it survives 1 s and is gone by 3.5 s.
        run.Do("move Candy 0 20 4", "wait 1");
        Assert.False(run.Gone("Candy"));
        run.Do("wait 2.5");
        Assert.True(run.Gone("Candy"));
        // Two wall hits on the reloaded candy add one destroy line, not two. Piece bodies divided
        // by 3 pieces per broken candy give 2 deaths in total.
        run.Do("key R", "wait 1", "hit Candy Wall", "hit Candy Wall", "wait 0.1");
        Assert.Equal(2, run.Count("Destroy candy"));
        Assert.Equal(2, Object.FindObjectsOfType<Rigidbody>().Count(b => b.name.StartsWith("Piece")) / 3);
    }

    [Fact]
    public void CatcherZoneTakesOnlyTheFirstCandy()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        // A second hit on the catcher zone makes no second rope, and the zone is gone after 1 s.
        run.Do("hit Candy CatcherZone", "hit Candy CatcherZone", "wait 0.1");
        Assert.Single(Object.FindObjectsOfType<PicoGames.QuickRopes.RopeRenderer>());
        run.Do("wait 1");
        Assert.True(run.Gone("CatcherZone"));
    }

    [Fact]
    public void SpiderFollowsTheLinksAndSparesTheCandyOfACutRopeOrAnEatenCandy()
    {
        using (GameRun run = new GameRun("1:5;0:0;0:0*0:0"))
        {
            run.Enter(1, 2);
            // 72 frames of a 2.83 s crawl: 0.424 of the way from the catcher to the candy.
            run.Do("hit Candy SpiderZone", "wait 1.2");
            Assert.True(Vector3.Distance(new Vector3(1.151f, 2.151f, 4f), run["Spider"].transform.position) < 0.05f);
        }
        using (GameRun run = new GameRun("1:5;0:0;0:0*0:0"))
        {
            run.Enter(1, 2);
            // Cutting Link_[2] before the spider arrives removes the spider and spares the candy.
            // In the next run, eating the candy during the crawl also leaves no destroy line.
            run.Do("hit Candy SpiderZone", "wait 0.1", "aim Link_[2]", "key Mouse0", "wait 4");
            Assert.False(run.Gone("Candy"));
            Assert.True(run.Gone("Spider"));
        }
        using (GameRun run = new GameRun("1:5;0:0;0:0*0:0"))
        {
            run.Enter(1, 2);
            run.Do("hit Candy SpiderZone", "wait 0.5", "hit Candy CandyCatcher", "wait 3");
            Assert.Equal(0, run.Count("Destroy candy"));
        }
    }

    [Fact]
    public void PendulumRefusesWhileAnotherIntactOneHoldsTheCandy()
    {
        using GameRun run = new GameRun("1:5;0:0;0:0*0:0");
        run.Enter(1, 2);
        MayatnikScript second = run["Pendulum2"].GetComponent<MayatnikScript>();
        // While the first pendulum holds the candy, the second does not catch it; once the action
        // releases the first, the second does.
        run.Do("hit Candy PendulumTip", "hit Candy PendulumTip2");
        Assert.True(second.catchedCandy == null);
        run.Do("aim PendulumTip", "key Mouse0", "hit Candy PendulumTip2");
        Assert.False(second.catchedCandy == null);
    }

    [Fact]
    public void CuttingTakesOnlyJointsNearTheAimedLine()
    {
        using GameRun run = new GameRun();
        run.Enter(1, 1);
        run.Do("hit Candy CatcherZone", "wait 0.1");
        int joints = Object.FindObjectsOfType<CharacterJoint>().Length;
        // Aiming at a link removes exactly one joint, and aiming at the catcher removes none.
        run.Do("aim Link_[3]", "key Mouse0", "wait 0.1");
        Assert.Equal(joints - 1, Object.FindObjectsOfType<CharacterJoint>().Length);
        run.Do("aim CandyCatcher", "key Mouse0", "wait 0.1");
        Assert.Equal(joints - 1, Object.FindObjectsOfType<CharacterJoint>().Length);
    }

    [Fact]
    public void ControlTypeFollowsPlatformAndVr()
    {
        using GameRun run = new GameRun();
        VRcontrollerScript vr = VRcontrollerScript.instance;
        (RuntimePlatform, bool, VRcontrollerScript.ControlType, VRcontrollerScript.ActionButtonType)[] cases =
        {
            (RuntimePlatform.LinuxPlayer, false, VRcontrollerScript.ControlType.mountedToCamera, VRcontrollerScript.ActionButtonType.mouseDown),
            (RuntimePlatform.WindowsPlayer, true, VRcontrollerScript.ControlType.viveController, VRcontrollerScript.ActionButtonType.controller),
            (RuntimePlatform.Android, true, VRcontrollerScript.ControlType.mountedToCamera, VRcontrollerScript.ActionButtonType.sight),
            (RuntimePlatform.IPhonePlayer, false, VRcontrollerScript.ControlType.mountedToCamera, VRcontrollerScript.ActionButtonType.touch),
            (RuntimePlatform.WindowsPlayer, false, VRcontrollerScript.ControlType.mountedToCamera, VRcontrollerScript.ActionButtonType.touch),
            (RuntimePlatform.LinuxEditor, true, VRcontrollerScript.ControlType.mountedToCamera, VRcontrollerScript.ActionButtonType.mouseDown),
        };
        foreach ((RuntimePlatform platform, bool vrOn, VRcontrollerScript.ControlType control, VRcontrollerScript.ActionButtonType action) in cases)
        {
            // The platform and VR flag are set directly before ChangeControlType reads them. By
            // these cases, only Windows with VR uses the hand controller, Android with VR uses
            // gaze, the Linux player and editor use the mouse, and iPhone and Windows without VR
            // use touch.
            Application.platform = platform;
            UnityEngine.VR.VRSettings.enabled = vrOn;
            vr.ChangeControlType();
            Assert.Equal((control, action), (vr.controlType, vr.actionButtonType));
        }
    }

    [Fact]
    public void TouchCountsOnlyAboveTheBottomThirtyPercent()
    {
        using GameRun run = new GameRun();
        VRcontrollerScript.instance.actionButtonType = VRcontrollerScript.ActionButtonType.touch;
        // On a 1080-pixel-high screen, 30% is 324, so a touch at y 324 is ignored and one at 325
        // counts. The first touch stays in the list, so a single touch above the border is enough.
        Host.touches.Add(new Touch { position = new Vector2(500f, 324f) });
        Assert.False(VRcontrollerScript.instance.GetActionState());
        Host.touches.Add(new Touch { position = new Vector2(500f, 325f) });
        Assert.True(VRcontrollerScript.instance.GetActionState());
    }

    [Fact]
    public void GazeHeldOnAButtonPressesItAfterOneAndAHalfSeconds()
    {
        using GameRun run = new GameRun(platform: RuntimePlatform.Android, vr: true);
        // After 1.3 s of gaze, the sight pointer has grown past scale 4 but nothing has been
        // pressed. 0.3 s more passes 1.5 s, and the level button teleports.
        run.Do("aim Episode1Icon", "wait 0.1", "aim E1Level1", "wait 1.3");
        Assert.True(run["SightPointer"].transform.localScale.x > 4f);
        Assert.Equal(0, run.Count("[sound] Teleport"));
        run.Do("wait 0.3");
        Assert.Equal(1, run.Count("[sound] Teleport"));
    }

    [Fact]
    public void AdsShowAtEveryFifthEndUnlessBoughtOff()
    {
        using GameRun run = new GameRun();
        GameControllerScript game = GameRun.Game;
        LevelController level = LevelController.instance;
        // With endLevels at 3, the next end (the fourth) shows no ad and the fifth does.
        game.endLevels = 3;
        level.EndLevel();
        Assert.Equal(0, run.Count("[ad] video"));
        level.EndLevel();
        Assert.Equal(1, run.Count("[ad] video"));
        level.StopStartNewLevel();

        // Skipped and failed video results log no finished skip.
        Call(game, "HandleSkipLevelVideoResult", ShowResult.Skipped);
        Call(game, "HandleSkipLevelVideoResult", ShowResult.Failed);
        Assert.Equal(0, run.Count("[analytics] SkipVideo result=finished"));

        // paidByTest makes the store accept the purchase, so noAds turns on and the button hides.
        // With endLevels at 9 the tenth end would show an ad, yet the count stays at 1.
        UnityPurchasing.paidByTest = true;
        Purchaser.instance.BuyProductID(Purchaser.instance.fullGameName);
        run.Do("wait 2.1");
        Assert.True(game.noAds);
        Assert.False(run["NoAdsButton"].activeSelf);
        game.endLevels = 9;
        level.EndLevel();
        Assert.Equal(1, run.Count("[ad] video"));
    }

    [Fact]
    public void LevelButtonShowsItsStarsAndLocks()
    {
        using GameRun run = new GameRun();
        GameControllerScript game = GameRun.Game;
        string[] expected = { "E,E,E", "F,E,E", "F,F,E", "F,F,F", "F,F,F" };
        // Stars 0 to 3 fill that many of the three sprites, and 4 stars still fill only three.
        for (int stars = 0; stars <= 4; stars++)
        {
            game.episodes[0].levels[0].stars = stars;
            MainMenuHolderScript.instance.InitAllEpisodes();
            Assert.Equal(expected[stars], run.Sprites("E1Level1"));
        }
        game.episodes[0].levels[0].stars = 0;
        game.RecountProgress();
        MainMenuHolderScript.instance.InitAllEpisodes();
        // With level 1 back to no stars, level 2 is locked again, and entering it loads nothing.
        run.Enter(1, 2);
        Assert.True(game.loadedLevel == null);
        Assert.True(run["E1Level2"].transform.Find("Locked").gameObject.activeSelf);
    }
}
