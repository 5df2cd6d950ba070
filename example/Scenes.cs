// The host's part: builds the two scenes the engine would load from the project's scene files. Only the
// objects and children that the scripts look up or index; materials, sprites and clips are blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes that Host.Launch registers. BuildServices makes the scene-0 service
/// objects, which stay for the run. BuildGame makes the arena, player, camera, canvases and shop,
/// then fills the scripts' fields with the objects it made. Small helpers create named children
/// with a reset local transform and add a Text or MeshRenderer. Set writes fields by reflection,
/// private ones included. Child order carries meaning: BuildGame reads the ball's children by index
/// (0, 1 and 4), so reordering the Go calls in BuildBall changes what those fields get.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The number of maps built, and of spawn and roam groups made for each map; the maps array is
    /// sized by it.
    /// </summary>
    public const int MapCount = 2;

    static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        GameObject g = new GameObject(name);
        // Only a child gets its local position, scale and rotation reset; a root object keeps what
        // the GameObject constructor gives it.
        if (parent != null)
        {
            g.transform.SetParent(parent.transform);
            g.transform.localPosition = Vector3.zero;
            g.transform.localScale = new Vector3(1, 1, 1);
            g.transform.localRotation = Quaternion.identity;
        }
        // An inactive object hides its whole subtree: children made under it are active themselves
        // but not active in the hierarchy.
        if (!active) g.SetActive(false);
        return g;
    }

    static GameObject Go(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject g = Go(name, parent);
        g.transform.localPosition = localPosition;
        return g;
    }

    static Text Label(string name, GameObject parent, string text = "", bool active = true)
    {
        Text t = Go(name, parent, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static MeshRenderer Mesh(string name, GameObject parent, Material material = null, bool active = true)
    {
        MeshRenderer m = Go(name, parent, active).AddComponent<MeshRenderer>();
        m.sharedMaterial = material;
        return m;
    }

    /// <summary>Sets a serialized field, as the scene file does.</summary>
    static void Set(object target, string field, object value)
    {
        // Searches instance fields, public or not, on the runtime type. A misspelt name leaves f
        // null, and SetValue then throws. Private fields declared on a base class are not found.
        FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        f.SetValue(target, value);
    }

    static T[] Assets<T>(Func<string, T> make, params string[] names)
    {
        T[] all = new T[names.Length];
        // Assets are made in the order of the names, so element i is built from names[i]:
        // Materials("Hat0", "Hat1", "Hat2")[1] is Hat1.
        for (int i = 0; i < names.Length; i++) all[i] = make(names[i]);
        return all;
    }

    static Material[] Materials(params string[] names) { return Assets(n => new Material(n), names); }
    static Sprite[] Sprites(params string[] names) { return Assets(n => new Sprite(n), names); }

    static void Children(GameObject parent, string name, int count, bool active, Action<GameObject> each = null)
    {
        for (int i = 0; i < count; i++)
        {
            // Children are named name plus index, such as Item0, Item1 and Item2. The callback
            // runs after each child is parented, so it can add that child's own children.
            GameObject g = Go(name + i, parent, active);
            each?.Invoke(g);
        }
    }

    /// <summary>Scene 0: the services that live for the whole run.</summary>
    public static void BuildServices()
    {
        GameObject ads = Go("AdsManager");
        AdsManager manager = ads.AddComponent<AdsManager>();
        manager.showBannerAtBottom = true;
        ads.AddComponent<ConfigEnemy>();
        // All three ad loaders sit on the AdsManager object and are given the same manager.
        ads.AddComponent<AdmobLoadAds>().adsManager = manager;
        ads.AddComponent<FacebookLoadAds>().adsManager = manager;
        ads.AddComponent<UnityLoadAds>().adsManager = manager;

        GameObject rate = Go("RateMeNow");
        // The rate dialog starts hidden.
        GameObject dialog = Go("RateDialog", rate, false);
        Label("RateTitle", dialog, "Enjoying the game? Rate us!");
        rate.AddComponent<RateMeNow>().dialogRate = dialog;

        Go("AdsCanvas").AddComponent<IAP>();
        Go("Notification").AddComponent<Notification>();
        Go("Fps").AddComponent<Fps>().c = Color.white;
        Go("AppstoreHandler").AddComponent<AppstoreHandler>();
    }

    /// <summary>Scene 1: the arena, the player, the camera, the canvases and the shop under one root.</summary>
    public static void BuildGame()
    {
        GameObject root = Go("SceneController");
        SceneController scene = root.AddComponent<SceneController>();
        UIManager ui = root.AddComponent<UIManager>();
        AudioController audio = root.AddComponent<AudioController>();
        InitSkinComponent skins = root.AddComponent<InitSkinComponent>();
        root.AddComponent<ListName>();
        // Each accessory kind gets three materials, the same count as the shop's sprite and price
        // lists below.
        skins.HatMat = Materials("Hat0", "Hat1", "Hat2");
        skins.ScrafMat = Materials("Scarf0", "Scarf1", "Scarf2");
        skins.NoseMat = Materials("Nose0", "Nose1", "Nose2");
        Material[] catMat = Materials("CatOrange", "CatGrey", "CatBlack", "CatWhite");

        AudioSource bg = Go("BgMusic", root).AddComponent<AudioSource>();
        AudioSource oneHit = Go("OneHit", root).AddComponent<AudioSource>();
        // AudioController's sources and clip arrays are set by field name through Set.
        Set(audio, "bgSource", bg);
        Set(audio, "oneHitSource", oneHit);
        Set(audio, "bgClip", Assets(n => new AudioClip(n), "bg0", "bg1"));
        Set(audio, "oneHit", Assets(n => new AudioClip(n), "hit", "lose", "win", "kill", "skill"));

        // Prefabs live under an inactive holder: their clones are live, they are not.
        GameObject prefabs = Go("Prefabs", root, false);
        // The enemy prefab's child 0 is its Body mesh, which becomes EnemyMovement's enemyMesh.
        GameObject enemyPrefab = BuildBall("Enemy", prefabs, "Enemy");
        EnemyMovement enemyMovement = enemyPrefab.AddComponent<EnemyMovement>();
        Set(enemyMovement, "enemyMesh", enemyPrefab.transform.GetChild(0).GetComponent<MeshRenderer>());
        enemyPrefab.AddComponent<NavMeshAgent>();
        // The name-tag prefab has a Name label and a SkillFill image that starts empty; its name
        // ends in Fill, so ScreenText reports it.
        GameObject namePrefab = Go("EnemyName", prefabs);
        Label("Name", namePrefab);
        Image gauge = Go("SkillFill", namePrefab).AddComponent<Image>();
        gauge.fillAmount = 0;
        namePrefab.AddComponent<EnemyName>();
        GameObject groupPrefab = Go("ItemGroup", prefabs);
        // Each item group holds Item0 to Item2. Each item has a Background, an Icon with a hidden
        // Equipped marker, a hidden Selected marker, a Lock and a Price label, and its
        // ItemController gets the Price label.
        Children(groupPrefab, "Item", 3, true, item =>
        {
            Go("Background", item);
            GameObject icon = Go("Icon", item);
            icon.AddComponent<Image>();
            Go("Equipped", icon, false);
            Go("Selected", item, false);
            Go("Lock", item);
            Text price = Label("Price", item);
            Set(item.AddComponent<ItemController>(), "priceText", price);
        });

        // Arena
        GameObject gmObj = Go("GameManager", root);
        GameManager gm = gmObj.AddComponent<GameManager>();
        GroundController ground = gmObj.AddComponent<GroundController>();
        TargetPoint targets = gmObj.AddComponent<TargetPoint>();
        NavMeshSurface surface = gmObj.AddComponent<NavMeshSurface>();
        GameObject pool = Go("EnemyPool", gmObj);
        Set(pool.AddComponent<EnemyPool>(), "enemyPrefab", enemyPrefab);
        GameObject enemyParent = Go("enemyParent", gmObj);
        // The player starts 0.5 up, and its Rigidbody is kinematic.
        GameObject player = BuildBall("Player", gmObj, "ballPlayer");
        player.transform.localPosition = new Vector3(0, 0.5f, 0);
        player.GetComponent<Rigidbody>().isKinematic = true;
        // Saved inactive: Play shows it, and its first Start then reads the chosen skin.
        player.SetActive(false);
        PlayerMovement move = player.AddComponent<PlayerMovement>();
        // BuildBall's child order supplies these: 0 is Body, 1 is the Cat mesh and 4 is the Crown.
        move.ballModel = player.transform.GetChild(0);
        Set(move, "catMesh", player.transform.GetChild(1).GetComponent<MeshRenderer>());
        Set(move, "crown", player.transform.GetChild(4).gameObject);

        GameObject mapGround = Go("MapGround", gmObj);
        Transform[] maps = new Transform[MapCount];
        for (int m = 0; m < MapCount; m++)
        {
            GameObject map = Go("Map" + m, mapGround, new Vector3(0, -0.5f, 0));
            // A map is scaled 10 by 1 by 10. Its floor collider of 0.2 by 1 by 0.2 therefore
            // covers 2 by 1 by 2 in world units, centred 0.5 below the map holder.
            map.transform.localScale = new Vector3(10, 1, 10);
            GameObject floor = Go("Ground", map);
            // Layer 8 is shared by every map floor and the dead zone; balls are on layer 9.
            floor.layer = 8;
            floor.AddComponent<MeshRenderer>();
            floor.AddComponent<BoxCollider>().size = new Vector3(0.2f, 1, 0.2f);
            maps[m] = map.transform;
        }
        GameObject point = Go("Point", gmObj);
        GameObject allPoint = Go("AllPoint", point);
        GameObject spawnPoints = Go("TargetObj", allPoint);
        GameObject roamPoints = Go("GotargetObj", allPoint);
        for (int m = 0; m < MapCount; m++)
        {
            GameObject spawns = Go("Map" + m, spawnPoints);
            GameObject roams = Go("Map" + m, roamPoints);
            // A 7 x 7 grid without its middle (where the player stands): 48 spawn points, 2.1 units apart.
            for (int x = -3; x <= 3; x++)
                for (int z = -3; z <= 3; z++)
                {
                    if (x == 0 && z == 0) continue;
                    Go("Spawn", spawns, new Vector3(x * 0.025f, 0.5f, z * 0.025f));
                    // Roam points sit on cells with an even x + z. C#'s % keeps the sign, so an
                    // odd negative sum gives -1 and is skipped. That leaves 25 even cells of 49,
                    // minus the middle: 24 roam points, 0.02 apart.
                    if ((x + z) % 2 == 0) Go("Roam", roams, new Vector3(x * 0.02f, 0.5f, z * 0.02f));
                }
        }
        // The dead zone at y -3 is a trigger tagged "dead". The solid box at y -8 is tagged
        // "destroyenemy". Both are 200 by 200, so a falling ball passes the trigger first.
        GameObject dead = Go("DeadZone", gmObj, new Vector3(0, -3, 0));
        dead.tag = "dead";
        dead.layer = 8;
        BoxCollider deadBox = dead.AddComponent<BoxCollider>();
        deadBox.isTrigger = true;
        deadBox.size = new Vector3(200, 1, 200);
        GameObject floorKill = Go("DestroyEnemy", gmObj, new Vector3(0, -8, 0));
        floorKill.tag = "destroyenemy";
        floorKill.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);

        GameObject effects = Go("Effects", gmObj);
        GameObject hit = Go("HitEffect", effects);
        // Hit and speed effects each get three particle children; the five dead-effect children
        // under Pool start inactive.
        Children(hit, "Hit", 3, true, g => g.AddComponent<ParticleSystem>());
        GameObject speed = Go("SpeedUpEffect", effects);
        Children(speed, "Speed", 3, true, g => g.AddComponent<ParticleSystem>());
        GameObject deadFx = Go("DeadEffect", effects);
        Children(Go("Pool", deadFx), "Dead", 5, false);

        // Camera with the title screen's cat
        GameObject camObj = Go("Main Camera", root, new Vector3(0, 10, -8));
        camObj.tag = "MainCamera";
        // A field of view of 40, which ScreenText prints for the MainCamera tag.
        camObj.AddComponent<Camera>().fieldOfView = 40;
        CameraController camCtrl = camObj.AddComponent<CameraController>();
        GameObject demoCat = Go("DemoCat", camObj, new Vector3(0, -1, 3));
        demoCat.AddComponent<AudioSource>();
        MeshRenderer catPreview = Mesh("CatModel", demoCat);
        // The demo cat's accessories sit under "Skins", so ScreenText prints them as "Skins/Hat"
        // and the like.
        GameObject demoSkins = Go("Skins", catPreview.gameObject);
        Mesh("Hat", demoSkins); Mesh("Scarf", demoSkins); Mesh("Nose", demoSkins);
        camCtrl.camView = Go("CamView", camObj, new Vector3(0, 0, 2)).transform;
        camCtrl.target = player.transform;
        // The offset given to the controller, (0, 9, -7), differs from the camera's own start at
        // (0, 10, -8).
        camCtrl.offset = new Vector3(0, 9, -7);
        camCtrl.enemyParent = enemyParent;

        // Canvas
        GameObject canvas = Go("Canvas", root);
        GameObject uiButton = Go("UiButton", canvas);
        GameObject demoUi = Go("DemoUI", uiButton);
        Label("PlayButton", demoUi, "PLAY");
        Label("PlayAgainButton", demoUi, "PLAY AGAIN");
        GameObject gameUi = Go("GameUI", uiButton);
        GameObject skillBtn = Go("BtnSkill", gameUi);
        skillBtn.AddComponent<Animator>();
        // The skill fill starts empty, and its effect object starts hidden.
        Image skillFill = Go("ActiveSkillFill", skillBtn).AddComponent<Image>();
        skillFill.fillAmount = 0;
        GameObject skillFx = Go("EffectSkill", gameUi, false);
        GameObject startUi = Go("UIStartGame", canvas);
        Label("Title", startUi, "CAT BUMP");
        GameObject canvasMove = Go("CanvasMove", canvas);
        GameObject setting = Go("Setting", canvas);
        GameObject settingPanel = Go("SettingPanel", setting);
        settingPanel.AddComponent<Animator>();
        GameObject btnMusic = Go("BtnMusic", settingPanel);
        btnMusic.AddComponent<Image>();
        GameObject btnSound = Go("BtnSound", settingPanel);
        btnSound.AddComponent<Image>();
        GameObject gamePlay = Go("UiGamePlay", canvas);
        Label("KillLabel", gamePlay, "Kills");
        // Kills and alive counts start as "0".
        Text kills = Label("KillNumber", gamePlay, "0");
        Text alive = Label("AliveNumber", canvas, "0");
        GameObject gameEnd = Go("UiGameEnd", canvas);
        GameObject endPanel = Go("Panel", gameEnd);
        Label("EndTitle", endPanel, "GAME END");
        Label("Rank", endPanel);
        Label("Kill", endPanel);
        Label("Coin", endPanel);
        Text coinEnd = Label("CoinTotal", gameEnd);
        GameObject chooseSkin = Go("ChooseSkin", canvas);
        Label("SkinHint", chooseSkin, "< CHOOSE YOUR CAT >");
        GameObject inputName = Go("InputName", canvas);
        inputName.AddComponent<InputField>();
        GameObject playerName = Go("PlayerName", canvas);
        Label("Name", playerName);
        // The player-name tag is given the player object it follows.
        playerName.AddComponent<PlayerName>().Player = player;
        GameObject names = Go("EnemyNames", canvas);
        GenarateEnemyName namer = names.AddComponent<GenarateEnemyName>();
        Set(namer, "EnemyNamePrefab", namePrefab);
        GameObject removeAds = Go("DialogRemoveAds", canvas);
        Label("RemoveAdsText", removeAds, "Remove ads?");
        Text debugText = Label("DebugText", canvas);

        // Shop
        GameObject shop = Go("Shop", root);
        GameObject playerShop = Go("PlayerShop", shop);
        MeshRenderer shopCat = Mesh("CatPreviewShop", playerShop, catMat[0]);
        GameObject skinObj = Go("SkinObj", playerShop);
        // The shop's accessory meshes start hidden.
        Mesh("Hat", skinObj, null, false); Mesh("Scarf", skinObj, null, false); Mesh("Nose", skinObj, null, false);
        Text numOfSkin = Label("NumOfSkin", shop);
        GameObject btnUnlock = Go("BtnUnlock", shop);
        Label("UnlockText", btnUnlock, "UNLOCK");
        Camera shopCam = Go("ShopCamera", shop).AddComponent<Camera>();
        GameObject content = Go("Content", shop);
        Text shopCoin = Label("ShopCoin", shop);
        GameObject moreCoin = Go("DialogMoreCoin", shop, false);
        Label("MoreCoinText", moreCoin, "Watch a video for more coins?");
        // ShopController is added only after every object it refers to exists; its fields are then
        // filled by name.
        ShopController shopCtrl = shop.AddComponent<ShopController>();
        Set(shopCtrl, "playerShop", playerShop);
        Set(shopCtrl, "CatPreview", shopCat);
        Set(shopCtrl, "textNumofSkin", numOfSkin);
        Set(shopCtrl, "btnUnlock", btnUnlock);
        Set(shopCtrl, "cam", shopCam);
        Set(shopCtrl, "ContentListItem", content);
        Set(shopCtrl, "groupItemPrefab", groupPrefab);
        Set(shopCtrl, "listHat", new List<Sprite>(Sprites("hat0", "hat1", "hat2")));
        Set(shopCtrl, "listScraf", new List<Sprite>(Sprites("scarf0", "scarf1", "scarf2")));
        Set(shopCtrl, "listNose", new List<Sprite>(Sprites("nose0", "nose1", "nose2")));
        Set(shopCtrl, "skinObj", skinObj);
        Set(shopCtrl, "catMatPreview", catMat);
        Set(shopCtrl, "shopCoin", shopCoin);
        // Prices line up with sprites by index: hat1 costs 100, scarf2 costs 180 and nose0 costs
        // 40.
        Set(shopCtrl, "listHatPrice", new List<int> { 50, 100, 150 });
        Set(shopCtrl, "listScrafPrice", new List<int> { 60, 120, 180 });
        Set(shopCtrl, "listNosePrice", new List<int> { 40, 80, 120 });

        // Wiring
        gm.enemyParent = enemyParent;
        gm.Player = player;
        gm.TargetController = point;
        gm.targetPoint = targets;
        gm.CatMat = catMat;
        gm.enemyName = names;
        gm.hitEffect = hit;
        gm.speedUpEffect = speed;
        gm.deadEffect = deadFx;
        // Three ground materials are given while MapCount builds two maps.
        gm.MatMap = Materials("Grass", "Sand", "Snow");
        Set(gm, "genarateEnemyName", namer);
        ground.navMeshSurface = surface;
        ground.MapGround = mapGround;
        ground.Map = maps;
        ground.AllPoint = allPoint;
        ground.point = point;
        // Map0 is the starting map to play.
        Set(ground, "MapPlay", maps[0]);
        Set(ground, "sceneController", scene);
        targets.TargetObj = spawnPoints;
        targets.GotargetObj = roamPoints;
        Set(targets, "sceneController", scene);

        // UIManager gets the debug and kill labels as GameObjects, not as Text components.
        ui.debugText = debugText.gameObject;
        ui.btn_activeSkill = skillBtn;
        ui.effectBtnSkill = skillFx;
        ui.KillNumber = kills.gameObject;
        Set(ui, "UIGameEnd", gameEnd);
        Set(ui, "inputName", inputName);
        Set(ui, "textAlive", alive);
        Set(ui, "textCoinEnd", coinEnd);

        scene.Player = player;
        scene.UiButton = uiButton;
        scene.UIStartGame = startUi;
        scene.CanvasMove = canvasMove;
        scene.SettingObj = setting;
        scene.UiGamePlay = gamePlay;
        scene.btnMusic = btnMusic;
        scene.btnSound = btnSound;
        scene.dialogMoreCoin = moreCoin;
        scene.RemoveAdsObj = removeAds;
        Set(scene, "UiGameEnd", gameEnd);
        Set(scene, "ChooseSkin", chooseSkin);
        Set(scene, "CatPreview", catPreview);
        Set(scene, "gameCanvas", canvas);
        Set(scene, "shopController", shop);
        Set(scene, "cameraObj", camObj);
        // Index 0 of each sprite pair is named "_on" and index 1 "_off".
        Set(scene, "musiscSprite", Sprites("music_on", "music_off"));
        Set(scene, "soundSprite", Sprites("sound_on", "sound_off"));
    }

    /// <summary>
    /// A ball: children 0 body, 1 cat (its child 0 the items an enemy may wear), 2 top (the enemy's name tag
    /// follows it; its child 0 the accessories the player wears), 3 funny effects, 4 crown.
    /// </summary>
    static GameObject BuildBall(string name, GameObject parent, string tag)
    {
        GameObject ball = Go(name, parent);
        // Players and enemies are told apart by tag ("ballPlayer" or "Enemy"); every ball is on
        // layer 9.
        ball.tag = tag;
        ball.layer = 9;
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>();
        Mesh("Body", ball);
        // Child 1, Cat, holds Worn, whose Hat, Scarf and Nose are what an enemy may wear.
        GameObject worn = Go("Worn", Mesh("Cat", ball).gameObject);
        Mesh("Hat", worn); Mesh("Scarf", worn); Mesh("Nose", worn);
        // Child 2, Top, sits one unit above the ball; its Skins child holds the accessories the
        // player wears.
        GameObject skins = Go("Skins", Go("Top", ball, new Vector3(0, 1, 0)));
        Mesh("Hat", skins); Mesh("Scarf", skins); Mesh("Nose", skins);
        GameObject funny = Go("Funny", ball);
        // Child 3 holds three Funny effects, all inactive; child 4, the Crown, also starts
        // inactive.
        Children(funny, "Funny", 3, false);
        Go("Crown", ball, false);
        Infomation info = ball.AddComponent<Infomation>();
        info.funnyEffect = funny;
        return ball;
    }
}
