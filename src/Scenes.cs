/*
 * Builds in code every scene and prefab the game needs and registers each scene's builder with the
 * host. Register makes the six level prefabs, the loading screen, the save message and the
 * background tile once, then hands them to the MenuScene builder, so every menu load reuses the
 * same prefab objects. Make places a named object under a parent, and Picture, Text, MakeButton,
 * MakeBar, Body and Pad add the components for one kind of object each. ClickButton, Enemy and
 * Equip fill controller fields through dynamic, because those controllers share no type.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The scenes and prefabs that the Unity editor would hold, built in code, each field set as the
// inspector would set it. Art and sound are blank placeholders named after what they show.
public static class Scenes
{
    /// <summary>
    /// Enemy turns this layer number into a mask, 1 &lt;&lt; 8 = 256, so the obstacle must sit on
    /// this same layer to fall inside the enemy's obstacleLayer.
    /// </summary>
    const int ObstacleLayer = 8;

    public static void Register()
    {
        // These are built here as prefabs, kept out of every scene. Their order in this array is
        // the order GameManager.levelPrefabs receives, Level1 first.
        GameObject[] levels =
        {
            StoryLevel("Level1", "Story1.txt", false),
            TutorialLevel(),
            StoryLevel("Level3", "Story2.txt", true),
            PlayLevel("Level4", enemy => enemy.AddComponent<EnemyController>()),
            PlayLevel("Level5", enemy => enemy.AddComponent<Enemy2Controller>()),
            PlayLevel("Level6", enemy => enemy.AddComponent<Enemy3Controller>()),
        };
        GameObject loadingScreen = LoadingScreenPrefab();
        GameObject gameSaved = GameSavedPrefab();
        GameObject background = BackgroundPrefab();

        Host.RegisterScene("MenuScene", () => BuildMenu(levels, loadingScreen, gameSaved, background));
        // GameScene creates no objects of its own.
        Host.RegisterScene("GameScene", () => { });
        Host.RegisterScene("EndScene", () =>
        {
            EndGameController end = new GameObject("TheEnd").AddComponent<EndGameController>();
            end.cheeringSound = new AudioClip("cheering");
        });
    }

    static void BuildMenu(GameObject[] levels, GameObject loadingScreen, GameObject gameSaved, GameObject background)
    {
        // Each MenuScene load builds a new GameManager and AudioManager with freshly made clips
        // and sprites, but with the shared prefabs.
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.levelPrefabs = levels;
        manager.loadingScreenPrefab = loadingScreen;
        manager.gameSaved = gameSaved;
        manager.beepSound = new AudioClip("beep");

        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.backgroundMusic = new AudioClip("music");
        audio.hoverSound = new AudioClip("hover");
        audio.musicOnSprite = new Sprite("music_on");
        audio.musicOffSprite = new Sprite("music_off");
        audio.sfxOnSprite = new Sprite("sound_on");
        audio.sfxOffSprite = new Sprite("sound_off");

        GameObject canvas = Make("Canvas", null);
        ClickButton<MenuButtonController>(canvas, "newGameBtn", menu => menu.NewGame);
        // This is only the continue button's starting state: not clickable, at 0.7 alpha, labelled
        // as having no save.
        Button continueBtn = ClickButton<MenuButtonController>(canvas, "continueBtn", menu => menu.LoadGame).GetComponent<Button>();
        continueBtn.interactable = false;
        continueBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.7f);
        Text(continueBtn.gameObject, "Text", "No Save Available");
        ClickButton<MenuButtonController>(canvas, "quitBtn", menu => menu.QuitGame);
        SoundButtons(canvas);

        BackgroundController scroller = new GameObject("Background").AddComponent<BackgroundController>();
        scroller.backgroundPrefab = background;
        scroller.backgroundParent = scroller.transform;
    }

    static GameObject StoryLevel(string name, string conversation, bool offersUpgrade)
    {
        // Used for Level1 and Level3. Both get the three count labels, but only Level3 passes
        // offersUpgrade, so only its upgrade panel gets the three upgrade buttons.
        GameObject level = Host.CreatePrefab(name);
        GameObject canvas = Make("Canvas", level);
        ConversationScript talk = Make("Conversation", level).AddComponent<ConversationScript>();
        talk.gameObject.AddComponent<AudioSource>();
        // The four portraits share one canvas and start inactive; their sprites are blank
        // placeholders named after each portrait.
        talk.steveImage = Picture(canvas, "Steve", false);
        talk.syndicateImage = Picture(canvas, "ChronoSyndicate", false);
        talk.unknownImage = Picture(canvas, "Unknown", false);
        talk.futureSteveImage = Picture(canvas, "FutureSteve", false);
        talk.chatboxText = Text(canvas, "ChatBox", "");
        talk.continuePrompt = Text(canvas, "ContinuePrompt", "Press Space to continue");
        talk.upgradesUI = Make("UpgradePanel", canvas);
        talk.chronoSurgeText = Text(talk.upgradesUI, "SurgeCount", "x0");
        talk.chronoDriftText = Text(talk.upgradesUI, "DriftCount", "x0");
        talk.chronoFreezeText = Text(talk.upgradesUI, "FreezeCount", "x0");
        talk.typingSound = new AudioClip("typing");
        // Load reads the file from disk while Register runs, so a missing text file makes startup
        // throw before any scene loads.
        talk.conversationFile = Load(conversation);
        if (offersUpgrade)
        {
            ClickButton<UpgradeController>(talk.upgradesUI, "SurgeBtn", upgrade => upgrade.upgradeTimeSurge);
            ClickButton<UpgradeController>(talk.upgradesUI, "DriftBtn", upgrade => upgrade.upgradeTimeDrift);
            ClickButton<UpgradeController>(talk.upgradesUI, "FreezeBtn", upgrade => upgrade.upgradeTimeFreeze);
        }
        return level;
    }

    static GameObject TutorialLevel()
    {
        GameObject level = Host.CreatePrefab("Level2");
        GameObject hud = Make("Canvas", level);
        // The tutorial player stands at the origin. Equip tags it TutorialPlayer, while the dummy
        // further down carries the Player tag.
        GameObject player = Body("TutorialPlayer", level, 0, 0);
        Equip(player.AddComponent<PlayerControllerTutorial>(), hud);

        TutorialChatController chat = Make("TutorialChat", hud).AddComponent<TutorialChatController>();
        chat.chatText = Text(chat.gameObject, "ChatText", "");
        chat.continuePrompt = Text(chat.gameObject, "ContinuePrompt", "Press Space to continue");
        chat.chronoSyndicateImage = Picture(chat.gameObject, "ChronoSyndicate", false);
        chat.typingSound = new AudioClip("typing");
        chat.conversationFile = Load("Tutorial.txt");

        // The teleport pad sits 6 units right of the player, and its trigger circle has radius 1.
        ButtonRadiusTutorial pad = Pad(level, 6, 0).AddComponent<ButtonRadiusTutorial>();
        pad.buttonText = Text(pad.gameObject, "Prompt", "Press E to teleport");

        // The dummy stands at (3, -4) and the enemy at (0.5, -4), 2.5 units apart on the same row.
        // Unlike the enemy body, the dummy has a collider but no Rigidbody2D or Animator.
        GameObject dummy = Make("Dummy", level, 3, -4);
        dummy.tag = "Player";
        dummy.AddComponent<CircleCollider2D>().radius = 0.4f;
        dummy.AddComponent<DummyController>().robot = dummy;
        Enemy(Body("Enemy", level, 0.5f, -4), enemy => enemy.AddComponent<EnemyController>());
        return level;
    }

    /// <summary>
    /// Used for Level4 to Level6, which differ only in the enemy controller that addEnemy puts on
    /// the enemy body.
    /// </summary>
    static GameObject PlayLevel(string name, Func<GameObject, MonoBehaviour> addEnemy)
    {
        GameObject level = Host.CreatePrefab(name);
        GameObject hud = Make("Canvas", level);
        GameObject player = Body("Player", level, 0, 0);
        Equip(player.AddComponent<PlayerController>(), hud);

        UITextController counts = hud.AddComponent<UITextController>();
        counts.chronoSurgeText = Text(hud, "SurgeCount", "x0");
        counts.chronoDriftText = Text(hud, "DriftCount", "x0");
        counts.chronoFreezeText = Text(hud, "FreezeCount", "x0");

        GameChatController chat = Make("GameChat", hud).AddComponent<GameChatController>();
        chat.chatText = Text(chat.gameObject, "ChatText", "");
        chat.steveImage = Picture(chat.gameObject, "Steve", false);
        chat.chronoSyndicateImage = Picture(chat.gameObject, "ChronoSyndicate", false);
        chat.conversationFile = Load("GameChat.txt");

        PauseBtnController pause = ClickButton<PauseBtnController>(hud, "PauseBtn", button => button.PauseGame);
        pause.pauseMenu = Make("PauseMenu", hud);
        MakeButton(pause.pauseMenu, "ResumeBtn").onClick.AddListener(pause.ResumeGame);
        MakeButton(pause.pauseMenu, "MainMenuBtn").onClick.AddListener(pause.ReturnMainMenu);
        // The pause menu is hidden only after its buttons are added, so those buttons stay
        // inactive in the hierarchy until the menu is shown.
        pause.pauseMenu.SetActive(false);
        SoundButtons(hud);

        TriggerChecker pad = Pad(level, 5, 0).AddComponent<TriggerChecker>();
        pad.buttonText = Text(pad.gameObject, "Prompt", "Press E to teleport");
        // This Animator is added directly, so it keeps the stub's default clip length of 1, unlike
        // the 0.5 on bodies made by Body.
        pad.animator = pad.gameObject.AddComponent<Animator>();
        pad.teleportSound = new AudioClip("teleport");

        // The obstacle at (1.5, 2.5) has a default CircleCollider2D and sits on ObstacleLayer. The
        // enemy starts at (-2.5, 0), left of the player at the origin.
        GameObject obstacle = Make("Obstacle", level, 1.5f, 2.5f);
        obstacle.layer = ObstacleLayer;
        obstacle.AddComponent<CircleCollider2D>();
        Enemy(Body("Enemy", level, -2.5f, 0), addEnemy);
        return level;
    }

    // The enemy controllers share their inspector fields but no type.
    static void Enemy(GameObject body, Func<GameObject, MonoBehaviour> addEnemy)
    {
        body.tag = "Enemy";
        // dynamic resolves these field names at run time, so a controller missing any of them
        // throws a RuntimeBinderException while Register runs.
        dynamic enemy = addEnemy(body);
        // The Animator comes from Body, so the body passed in must have been made by Body.
        enemy.animator = body.GetComponent<Animator>();
        enemy.obstacleLayer = (LayerMask)(1 << ObstacleLayer);
        enemy.detectionSound = new AudioClip("detected");
    }

    // PlayerController and PlayerControllerTutorial share their inspector fields but no type.
    static void Equip(dynamic player, GameObject hud)
    {
        // The type test picks the tag: PlayerController gets Player, and PlayerControllerTutorial
        // gets TutorialPlayer.
        player.gameObject.tag = player is PlayerController ? "Player" : "TutorialPlayer";
        player.animator = player.GetComponent<Animator>();
        player.healthbar = MakeBar(hud, "HealthBar");
        player.energyBar = MakeBar(hud, "EnergyBar");
        // Of the three speed icons, only the normal one starts visible.
        player.speedIcon = Picture(hud, "NormalIcon", true);
        player.slowIcon = Picture(hud, "DriftIcon", false);
        player.stopIcon = Picture(hud, "FreezeIcon", false);
        player.swapSound = new AudioClip("swap");
        player.swapErrorSound = new AudioClip("swap_error");
        player.dieSound = new AudioClip("die");
        player.teleportSound = new AudioClip("teleport");
    }

    static GameObject LoadingScreenPrefab()
    {
        GameObject screen = Host.CreatePrefab("LoadingScreen");
        screen.AddComponent<Canvas>();
        // The loading screen's only child is a slider named ProgressBar, and
        // LoadingScreen.progressBar points at it.
        screen.AddComponent<LoadingScreen>().progressBar = Make("ProgressBar", screen).AddComponent<Slider>();
        return screen;
    }

    static GameObject GameSavedPrefab()
    {
        GameObject message = Host.CreatePrefab("GameSaved");
        message.AddComponent<Canvas>();
        Text(message, "Text", "Game saved");
        return message;
    }

    static GameObject BackgroundPrefab()
    {
        GameObject background = Host.CreatePrefab("BackgroundImage");
        background.AddComponent<SpriteRenderer>().sprite = new Sprite("background");
        background.AddComponent<ScrollingBackground>();
        return background;
    }

    static void SoundButtons(GameObject parent)
    {
        // The tags are set on the finished button objects, both on the menu canvas and on each
        // play level's HUD.
        ClickButton<MenuButtonController>(parent, "MusicBtn", menu => menu.ToggleMusic).gameObject.tag = "MusicButton";
        ClickButton<MenuButtonController>(parent, "SfxBtn", menu => menu.ToggleAllSound).gameObject.tag = "SfxButton";
    }

    // A button with its controller's hover and click sounds, its onClick on the controller.
    static T ClickButton<T>(GameObject parent, string name, Func<T, UnityAction> onClick) where T : MonoBehaviour
    {
        // T must expose hoverSound and clickSound, or the dynamic assignments throw at run time.
        // onClick receives the new controller, so the listener is bound to the controller on this
        // very button.
        Button button = MakeButton(parent, name);
        T controller = button.gameObject.AddComponent<T>();
        dynamic sounds = controller;
        sounds.hoverSound = new AudioClip("hover");
        sounds.clickSound = new AudioClip("click");
        button.onClick.AddListener(onClick(controller));
        return controller;
    }

    static Button MakeButton(GameObject parent, string name)
    {
        // Buttons are always built active, with a sprite named after the button.
        return Picture(parent, name, true).gameObject.AddComponent<Button>();
    }

    static GameObject Body(string name, GameObject parent, float x, float y)
    {
        GameObject body = Make(name, parent, x, y);
        body.AddComponent<Rigidbody2D>();
        body.AddComponent<CircleCollider2D>().radius = 0.4f;
        // Every body gets the same 0.4 collider radius and a 0.5-second clip, which
        // GetCurrentAnimatorStateInfo reports as its length.
        body.AddComponent<Animator>().clipLength = 0.5f;
        return body;
    }

    static GameObject Pad(GameObject level, float x, float y)
    {
        GameObject pad = Make("Pad", level, x, y);
        CircleCollider2D area = pad.AddComponent<CircleCollider2D>();
        area.radius = 1f;
        area.isTrigger = true;
        return pad;
    }

    static Bar MakeBar(GameObject parent, string name)
    {
        Bar bar = Make(name, parent).AddComponent<Bar>();
        bar.slider = bar.gameObject.AddComponent<Slider>();
        return bar;
    }

    static Image Picture(GameObject parent, string name, bool active)
    {
        Image image = Make(name, parent).AddComponent<Image>();
        image.sprite = new Sprite(name);
        image.gameObject.SetActive(active);
        return image;
    }

    static TextMeshProUGUI Text(GameObject parent, string name, string text)
    {
        TextMeshProUGUI label = Make(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static GameObject Make(string name, GameObject parent, float x = 0, float y = 0)
    {
        GameObject made = new GameObject(name);
        // A null parent leaves the object at the scene root; the position is local, so x and y
        // count from the parent.
        made.transform.SetParent(parent?.transform);
        made.transform.localPosition = new Vector3(x, y, 0);
        return made;
    }

    static TextAsset Load(string file)
    {
        // Text files are read from Assets/Text beside the running program, not from the working
        // directory.
        return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Text", file)));
    }
}
