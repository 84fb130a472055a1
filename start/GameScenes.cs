/*
 * Registers a builder for each of five scenes with Host and builds every scene's objects in code,
 * filling the fields the game's scripts read. Startup makes the roots kept across loads: an
 * inactive holder of rope, sound, broken candy and level prefabs, the game controller with its
 * episode table, the result screen, touch panel, camera rig, music and purchasing. Menu makes
 * episode icons with level buttons, each episode scene adds a sky, an environment root and a
 * panorama, and LevelEditor makes one live level with its own rig.
 */
using UnityEngine;
using UnityEngine.UI;
using PicoGames.Utilities;
using PicoGames.QuickRopes;

/// <summary>
/// Builds the game's scenes in code from its own classes, with the inspector values that the
/// scripts read, as the Unity scenes would hold them.
/// </summary>
public static class GameScenes
{
    /// <summary>
    /// Program checks a scene name from the command line against this list before opening it, so a
    /// scene added to Register must also be added here to be opened that way.
    /// </summary>
    public static readonly string[] names = { "Startup", "Menu", "Episode1", "Episode2", "LevelEditor" };

    /// <summary>
    /// Host numbers scenes in registration order, so Startup is 0, Menu 1, Episode1 2, Episode2 3
    /// and LevelEditor 4. Program.Open calls this after Host.Reset, which empties the list.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("Startup", BuildStartup);
        Host.RegisterScene("Menu", BuildMenu);
        // Both episode scenes share one builder and differ only in the name of their environment
        // object.
        Host.RegisterScene("Episode1", () => BuildEpisode("Episode1"));
        Host.RegisterScene("Episode2", () => BuildEpisode("Episode2"));
        Host.RegisterScene("LevelEditor", BuildLevelEditor);
    }

    /// <summary>
    /// x, y and z are set after parenting as a local position, so the same numbers place an object
    /// relative to its parent, or in world space when there is no parent.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    // A root of the Startup scene, kept across loads.
    static GameObject Kept(string name)
    {
        GameObject go = Make(name);
        go.AddComponent<DontDestroyOnLoadScript>();
        return go;
    }

    static Collider Sphere(GameObject go, float radius, bool trigger)
    {
        // Host.Contact sends OnTriggerEnter when either side has isTrigger set, and
        // OnCollisionEnter only when both are solid.
        Collider c = go.AddComponent<Collider>();
        c.radius = radius;
        c.isTrigger = trigger;
        return c;
    }

    static AudioSource Audio(GameObject go, string clip, bool playOnAwake)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        // Only the clip's name is set here.
        source.clip = new AudioClip { name = clip };
        source.playOnAwake = playOnAwake;
        return source;
    }

    static GameObject Sound(string clip, GameObject holder)
    {
        // A sound prefab is a child of the holder named after its clip, with playOnAwake on, so
        // each copy sounds as soon as it is activated while the prefab under the inactive holder
        // never does.
        GameObject go = Make(clip, holder);
        Audio(go, clip, true);
        return go;
    }

    static Text Label(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    static Button UIButton(string name, GameObject parent, float x, float y, float z)
    {
        GameObject go = Make(name, parent, x, y, z);
        // Each button gets the UI layer and a solid collider of radius 0.25, so a contact with it
        // is a collision, not a trigger.
        go.layer = LayerMask.NameToLayer("UI");
        Sphere(go, 0.25f, false);
        return go.AddComponent<Button>();
    }

    static GameObject Rope(GameObject holder)
    {
        // Catchers get this object as their ropePrefab, so Spline, QuickRope and RopeRenderer are
        // always copied together.
        GameObject rope = Make("Rope", holder);
        rope.AddComponent<Spline>();
        rope.AddComponent<QuickRope>();
        rope.AddComponent<RopeRenderer>();
        return rope;
    }

    static void BuildStartup()
    {
        // The prefabs, as assets: never woken, kept across loads.
        GameObject holder = Make("Prefabs");
        // Deactivating the holder first keeps everything built under it inactive in hierarchy; a
        // copy made by Instantiate is a root of its own with the prefab's activeSelf, so it is
        // woken while the prefab is not.
        holder.SetActive(false);
        // As a marked root, the holder is skipped when Host clears a scene's roots, and its
        // children stay with it.
        Object.DontDestroyOnLoad(holder);
        GameObject rope = Rope(holder);

        // These fields are all filled before any Awake runs, because Host builds a scene with
        // building set and activates its roots only after the builder returns.
        GameControllerScript game = Kept("GameController").AddComponent<GameControllerScript>();
        game.fullStar = new Sprite { name = "FullStar" };
        game.emptyStar = new Sprite { name = "EmptyStar" };
        game.brokenCandy = BrokenCandy(holder);
        game.bubblePopSoundPrefab = Sound("BubblePop", holder);
        game.teleportToLevelSoundPrefab = Sound("Teleport", holder);
        game.bubbledSoundPrefab = Sound("Bubbled", holder);
        game.coinsSound = new[] { Sound("Coin1", holder), Sound("Coin2", holder), Sound("Coin3", holder) };
        game.coinsSmallSound = new[] { Sound("CoinSmall", holder) };
        game.candyCracked = Sound("CandyCracked", holder);
        game.wheeSound = Sound("Whee", holder);
        game.loseSound = Sound("Lose", holder);
        // "Menu" and each sceneName below are names passed to Host.RegisterScene in Register.
        game.mainLevelSceneName = "Menu";
        game.episodes = new[]
        {
            new GameControllerScript.EpisodeAndProgress
            {
                name = "Episode 1", sceneName = "Episode1", skybox = new Material { name = "Sky1" },
                levels = new[]
                {
                    new GameControllerScript.LevelAndProgress { levelPrefab = BuildLevel("Level1", 1, holder, rope), panoPath = "Panoramas/E1L1" },
                    new GameControllerScript.LevelAndProgress { levelPrefab = BuildLevel("Level2", 2, holder, rope), panoPath = "Panoramas/E1L2" },
                    new GameControllerScript.LevelAndProgress { panoPath = "Panoramas/E1L3" },
                }
            },
            new GameControllerScript.EpisodeAndProgress
            {
                name = "Episode 2", sceneName = "Episode2", skybox = new Material { name = "Sky2" }, prewEpisodeStarsToOpen = 4,
                levels = new[]
                {
                    new GameControllerScript.LevelAndProgress { levelPrefab = BuildLevel("Level3", 3, holder, rope), panoPath = "Panoramas/E2L1" },
                }
            },
        };

        Kept("LevelController").AddComponent<LevelController>();

        MissionPassedScript passed = Kept("MissionPassed").AddComponent<MissionPassedScript>();
        // The screen starts hidden and holds three star images and a level label, the parts
        // MissionPassedScript.Show fills; Show walks as many stars as this array holds.
        passed.screen = Make("ResultScreen", passed.gameObject);
        passed.screen.SetActive(false);
        passed.stars = new[] { Make("ResultStar1", passed.screen).AddComponent<Image>(), Make("ResultStar2", passed.screen).AddComponent<Image>(), Make("ResultStar3", passed.screen).AddComponent<Image>() };
        passed.levelNum = Label("ResultLevel", passed.screen);

        UITouchPanel touch = Kept("TouchPanel").AddComponent<UITouchPanel>();
        touch.hand = Make("TouchHand", touch.gameObject);
        touch.hand.AddComponent<Animation>();
        touch.hand.SetActive(false);
        touch.touchpad = Make("Touchpad", touch.gameObject).AddComponent<Image>();

        // The game's rig is a kept root and carries the in-game menu; its rope-break sound prefab
        // goes under the same Prefabs holder.
        BuildRig(holder, true);

        MusicScript music = Kept("Music").AddComponent<MusicScript>();
        // The music object's own AudioSource has playOnAwake off and starts with the menu theme
        // clip; themeClips holds the three themes.
        Audio(music.gameObject, "MenuTheme", false);
        music.themeClips = new[] { new AudioClip { name = "MenuTheme" }, new AudioClip { name = "Episode1Theme" }, new AudioClip { name = "Episode2Theme" } };

        // Purchaser registers the product with this id at its Start.
        Kept("Purchaser").AddComponent<Purchaser>().fullGameName = "full_game";
        Kept("TestPurchase").AddComponent<TestPurchaseScript>();
        GameObject mapper = Kept("ControlMapper");
        mapper.AddComponent<Text>();
        mapper.AddComponent<ControlMapperScript>();
    }

    static GameObject BrokenCandy(GameObject holder)
    {
        // The broken candy prefab is three pieces, each with its own Rigidbody.
        GameObject broken = Make("BrokenCandy", holder);
        for (int i = 1; i <= 3; i++)
        {
            Make("Piece" + i, broken).AddComponent<Rigidbody>();
        }
        return broken;
    }

    /// <summary>The head rig: camera with its fader, the VR controller and, in the game, the look-down menu.</summary>
    static GameObject BuildRig(GameObject holder, bool inGame)
    {
        // Only the game's rig is kept across loads; the editor's is an ordinary root of its scene.
        GameObject rig = inGame ? Kept("CameraRig") : Make("CameraRig");
        CameraHolderScript holderScript = rig.AddComponent<CameraHolderScript>();
        GameObject camera = Make("MainCamera", rig);
        // Program's aim command turns the first active object that has this tag.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // The fader is a child 0.1 in front of the camera, and its renderer starts disabled, so it
        // covers nothing until something enables it.
        holderScript.mainCameraFader = Make("Fader", camera, 0f, 0f, 0.1f).AddComponent<Renderer>();
        holderScript.mainCameraFader.enabled = false;

        GameObject controller = Make("Controller", rig);
        VRcontrollerScript vr = controller.AddComponent<VRcontrollerScript>();
        vr.cameraTransform = camera.transform;
        vr.controlType = VRcontrollerScript.ControlType.mountedToCamera;
        vr.actionButtonType = VRcontrollerScript.ActionButtonType.mouseDown;
        vr.actionTransform = Make("Action", controller).transform;
        vr.uiInteractive = Make("Laser", controller).AddComponent<UILaserInteractive>();
        vr.fireGO = Make("Fire", controller);
        vr.sightButtonPointer = Make("SightPointer", controller).transform;
        // The sound prefab goes under whichever holder is passed in, so in the editor it lands
        // under EditorPrefabs.
        vr.ropeBreakAudio = Sound("RopeBreak", holder);

        if (inGame)
        {
            // The menu is a child of the rig, and its four buttons sit at y -1.5 and z 0.6, 0.5
            // apart: x -0.75, -0.25, 0.25 and 0.75.
            GameObject menu = Make("GameMenu", rig);
            GameMenuScript look = menu.AddComponent<GameMenuScript>();
            look.camera = camera.transform;
            look.cg = menu.AddComponent<CanvasGroup>();
            UIInGameMenu ui = menu.AddComponent<UIInGameMenu>();
            // Each button's onClick is wired straight to a UIInGameMenu method on the menu object.
            UIButton("HomeButton", menu, -0.75f, -1.5f, 0.6f).onClick.AddListener(ui.HomePressed);
            UIButton("RestartButton", menu, -0.25f, -1.5f, 0.6f).onClick.AddListener(ui.RestartPressed);
            Button skip = UIButton("SkipButton", menu, 0.25f, -1.5f, 0.6f);
            skip.onClick.AddListener(ui.SkipLevel);
            // The skip button starts hidden and stays reachable through skipLevelGO; the no-ads
            // button stays shown and is kept in noAdsGO.
            ui.skipLevelGO = skip.gameObject;
            ui.skipLevelGO.SetActive(false);
            Button noAds = UIButton("NoAdsButton", menu, 0.75f, -1.5f, 0.6f);
            noAds.onClick.AddListener(ui.NoAds);
            ui.noAdsGO = noAds.gameObject;
        }
        return rig;
    }

    /// <summary>A level: head pointer, candy, stars and candy catcher, and the pieces of its kind.</summary>
    static GameObject BuildLevel(string name, int kind, GameObject parent, GameObject rope)
    {
        GameObject level = Make(name, parent);
        Make("LevelPointer", level, 0f, 0f, -3f).AddComponent<CameraHolderPointer>();

        // All play pieces share z 4: the candy at y 1, the star row at y -1 and the catcher at y
        // -3.
        GameObject candy = Make("Candy", level, 0f, 1f, 4f);
        candy.AddComponent<Rigidbody>();
        candy.AddComponent<ConstantForce>().enabled = false;
        Sphere(candy, 0.3f, false);
        candy.AddComponent<CandyScript>();

        GameObject catcher = Make("CandyCatcher", level, 0f, -3f, 4f);
        // The catcher is a trigger of radius 1, so the candy reaching it gives OnTriggerEnter, not
        // a collision.
        Sphere(catcher, 1f, true);
        catcher.AddComponent<Animation>();
        catcher.AddComponent<CandyCatcherScript>();

        for (int i = 1; i <= 3; i++)
        {
            // x is i - 2, which puts the three stars at -1, 0 and 1.
            GameObject star = Make("Star" + i, level, i - 2f, -1f, 4f);
            Sphere(star, 0.3f, true);
            CoinScript coin = star.AddComponent<CoinScript>();
            coin.coinToRotate = Make("Coin", star);
            coin.rotateSpeed = new Vector3(0f, 90f, 0f);
        }

        // kind picks the pieces: 1 gets a rope catcher, the hand, a death zone and a pendulum; 2
        // gets a spider catcher, a wall and two pendulums; 3 gets only a rope catcher.
        if (kind != 2)
        {
            CatcherScript ropeCatcher = Make("Catcher", level, -2f, 3f, 4f).AddComponent<CatcherScript>();
            ropeCatcher.ropePrefab = rope;
            // The rope catcher's Rigidbody is kinematic, and its trigger zone of radius 1.5 sits 1
            // below it, holding the catch sound and a link back to the catcher.
            ropeCatcher.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            GameObject zone = Make("CatcherZone", ropeCatcher.gameObject, 0f, -1f, 0f);
            Sphere(zone, 1.5f, true);
            Audio(zone, "Catch", false);
            zone.AddComponent<CatcherColliderScript>().catcher = ropeCatcher;
        }
        if (kind == 1)
        {
            // The chained gameObject is the same Hand object, so Animation and UIFirstLevelHand
            // end up side by side.
            Make("Hand", level, 0f, 0f, 2f).AddComponent<Animation>().gameObject.AddComponent<UIFirstLevelHand>();
            GameObject death = Make("DeathZone", level, -3f, -2f, 4f);
            Sphere(death, 1f, true);
            death.AddComponent<DeathColliderScript>();
        }
        if (kind == 2)
        {
            // The spider catcher mirrors the rope catcher at x 2, and its zone links back through
            // catcherSpider instead of catcher.
            CatcherSpiderScript spider = Make("SpiderCatcher", level, 2f, 3f, 4f).AddComponent<CatcherSpiderScript>();
            spider.ropePrefab = rope;
            spider.spiderGO = Make("Spider", spider.gameObject).transform;
            spider.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            GameObject zone = Make("SpiderZone", spider.gameObject, 0f, -1f, 0f);
            Sphere(zone, 1.5f, true);
            zone.AddComponent<CatcherColliderScript>().catcherSpider = spider;

            GameObject wall = Make("Wall", level, 3f, -2f, 4f);
            // The wall is a solid collider on the Death layer, unlike kind 1's death zone, which
            // is a trigger carrying DeathColliderScript.
            wall.layer = LayerMask.NameToLayer("Death");
            Sphere(wall, 1f, false);
            // Kind 2 thus has Pendulum2 at x -3 and Pendulum at x 3; the suffix keeps their names
            // apart for Host.Find.
            Pendulum("2", level, -3f);
        }
        if (kind != 3)
        {
            Pendulum("", level, 3f);
        }
        return level;
    }

    static void Pendulum(string suffix, GameObject level, float x)
    {
        // The tip is a trigger of radius 0.4 hung 1.5 below a pivot child, so turning the pivot
        // swings the tip, and MayatnikCollider links the tip back to the script.
        MayatnikScript pendulum = Make("Pendulum" + suffix, level, x, 2f, 4f).AddComponent<MayatnikScript>();
        pendulum.pivot = Make("PendulumPivot" + suffix, pendulum.gameObject).transform;
        pendulum.colliderPivot = Make("PendulumTip" + suffix, pendulum.pivot.gameObject, 0f, -1.5f, 0f).transform;
        Sphere(pendulum.colliderPivot.gameObject, 0.4f, true);
        pendulum.colliderPivot.gameObject.AddComponent<MayatnikCollider>().mayatnicScript = pendulum;
    }

    static void BuildMenu()
    {
        // The menu scene is one MainMenuHolderScript root, a head pointer, a textured panorama and
        // one EpisodeUIScript per entry of levelCounts.
        MainMenuHolderScript menu = Make("MainMenu").AddComponent<MainMenuHolderScript>();
        Make("MenuPointer").AddComponent<CameraHolderPointer>();
        GameObject pano = Make("MenuPanorama");
        pano.AddComponent<Renderer>().material.mainTexture = new Texture { name = "MenuPanorama" };
        pano.AddComponent<PanoramaSceneHolderScript>();

        // One entry per episode gives its number of level buttons: 3 and 1, the same counts as the
        // level arrays given to the game controller in BuildStartup.
        int[] levelCounts = { 3, 1 };
        menu.episodes = new EpisodeUIScript[levelCounts.Length];
        for (int e = 0; e < levelCounts.Length; e++)
        {
            string episode = "Episode" + (e + 1);
            // x is e*4 - 2, which puts episode 1 at -2 and episode 2 at 2, both at z 5.
            EpisodeUIScript ui = Make(episode, menu.gameObject, e * 4f - 2f, 0f, 5f).AddComponent<EpisodeUIScript>();
            menu.episodes[e] = ui;
            // The icon's collider stands in front of the level list and covers it.
            GameObject icon = Make(episode + "Icon", ui.gameObject, 0f, 0f, -0.5f);
            Sphere(icon, 1.5f, false);
            ui.icon = icon.AddComponent<EpisodeIconScript>();
            ui.icon.episodeUIScript = ui;

            GameObject list = Make(episode + "Levels", ui.gameObject);
            // The list starts hidden, so its buttons' scripts are not woken until the list is
            // shown.
            list.SetActive(false);
            SelectLevelUIScript select = list.AddComponent<SelectLevelUIScript>();
            select.starsText = Label(episode + "Stars", list);
            select.lockedGO = Make(episode + "Locked", list);
            select.levelsGO = Make(episode + "Buttons", list);
            select.levels = new LevelUIScript[levelCounts[e]];
            for (int l = 0; l < levelCounts[e]; l++)
            {
                // Names read E1Level1 and so on; x = l*0.6 - 0.6 puts three buttons at -0.6, 0 and
                // 0.6, and a single button at -0.6.
                Button button = UIButton("E" + (e + 1) + "Level" + (l + 1), select.levelsGO, l * 0.6f - 0.6f, 0f, 0f);
                LevelUIScript level = button.gameObject.AddComponent<LevelUIScript>();
                // PressedLevel is bound to the LevelUIScript on the button's own object.
                button.onClick.AddListener(level.PressedLevel);
                // The star images and the number go under avaluableGO, apart from lockedGO.
                level.avaluableGO = Make("Available", button.gameObject);
                level.lockedGO = Make("Locked", button.gameObject);
                level.stars = new[] { Make("Star1", level.avaluableGO).AddComponent<Image>(), Make("Star2", level.avaluableGO).AddComponent<Image>(), Make("Star3", level.avaluableGO).AddComponent<Image>() };
                level.levelNum = Label("Number", level.avaluableGO);
                select.levels[l] = level;
            }
        }
    }

    static void BuildEpisode(string name)
    {
        Make("Sky").AddComponent<Skybox>();
        GameObject environment = Make(name + "Environment");
        environment.AddComponent<DontDestroyOnLoadScript>();
        environment.AddComponent<EpisodeObjectToDelete>();
        // This panorama's renderer gets no texture here, unlike the menu's.
        GameObject pano = Make("Panorama", null, 0f, 0f, 20f);
        pano.AddComponent<Renderer>();
        pano.AddComponent<PanoramaSceneHolderScript>();
    }

    /// <summary>One level played alone, as in the editor: no GameControllerScript.</summary>
    static void BuildLevelEditor()
    {
        // The editor's holder is inactive but not kept, so it goes with the next scene load.
        GameObject holder = Make("EditorPrefabs");
        holder.SetActive(false);
        GameObject rope = Rope(holder);
        LevelEditorHelper helper = Make("LevelEditor").AddComponent<LevelEditorHelper>();
        helper.mainCamera = BuildRig(holder, false);
        helper.brokenCandy = BrokenCandy(holder);
        // The level is built as a scene root rather than under the holder, so it is active and
        // woken with the rest once the builder returns.
        BuildLevel("Level1", 1, null, rope);
    }
}
