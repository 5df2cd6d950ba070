/*
 * Runs one round of the game scene: the demo loop, starting play, win and loss checks, skill
 * cooldown, sound toggles, skin preview, and shop, reward and purchase hooks. The public flags
 * isDemo, isPLay, isGameOver and isWin are the shared state that PlayerMovement reads. Awake
 * caches components and applies saved skins. Start then chooses the demo or a direct Play, based
 * on the static isReset. PlayAgain reloads scene 1 additively. Because isReset survives that
 * reload, the reloaded scene skips the demo. Analytics events are sent through Firebase Analytics
 * at play, win and loss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class SceneController : MonoBehaviour
{
    /// <summary>
    /// Static, so mute choices last across scene reloads and are shared by every instance.
    /// </summary>
    public static bool isMuteSound;
    public static bool isMuteMusic;

    [SerializeField] private bool isSetting;

    [HideInInspector] public string key_skin_player = "player_skin";
    /// <summary>
    /// Starts false, so the first launch shows the demo. Play sets it to true, so every later load
    /// of this scene starts play at once.
    /// </summary>
    private static bool isReset;
    [Header("Game Object")]
    public GameObject Player;
    private Infomation playerInfor;
    private GameManager gameManager;
    private UIManager uiManager;
    private AudioController audioController;
    private CameraController cameraController;
    public GameObject UiButton;
    public GameObject UIStartGame;
    public GameObject CanvasMove;
    public GameObject SettingObj;
    public GameObject UiGamePlay;
    [SerializeField] private GameObject UiGameEnd;
    [SerializeField] private GameObject ChooseSkin;
    [SerializeField] private MeshRenderer CatPreview;
    [SerializeField] private GameObject gameCanvas;
    [SerializeField] private GameObject shopController;
    [SerializeField] private GameObject cameraObj;
    public GameObject dialogMoreCoin;

    GroundController groundController;

    /// <summary>
    /// Seconds the skill needs to recharge. CountTimeToActiveSkill clamps the timer to this value.
    /// </summary>
    private float maxTimeWaitActiveSkill = 10f;
    private float waitTimeSkillActive;

    //Delay press back
    private float delayShowMss = 2f;

    /// <summary>
    /// Set by the first Escape press. While true, a second press quits.
    /// </summary>
    private bool quitBool;

    //Active Skill
    private bool blockActiveSkill;

    /// <summary>
    /// Flipped by AllowEnemyMove, not assigned directly. PlayerMovement and the skill timer stay
    /// idle until it is true.
    /// </summary>
    public bool isPLay;
    public bool isGameOver;
    public bool isDemo;
    public bool isWin;

    public int indexMap;

    [Header("Sound & Music")]
    public GameObject btnMusic;
    public GameObject btnSound;

    [SerializeField] Sprite[] musiscSprite;
    [SerializeField] Sprite[] soundSprite;

    AdsManager ads;
    RateMeNow ratenow;
    ConfigEnemy configEnemy;

    private string rate_id_android = string.Empty;
    private string rate_id_ios = "1441083901";

    int indexSkinPlayer;

    /// <summary>
    /// Enemy count of the current round. It is reused in analytics labels at win and loss.
    /// </summary>
    int num;

    ShopController.SkinObject skin;
    InitSkinComponent initSkinComponent;
    /// <summary>
    /// One entry per accessory slot. LoadSkin enables child i of both skin holders when skinUsed[i]
    /// is true.
    /// </summary>
    public bool[] skinUsed = new bool[3];
    public int[] indexSkin = new int[3] { -1, -1, -1 };
    public GameObject RemoveAdsObj;

    /// <summary>
    /// Core Methods
    /// </summary>

    void Awake()
    {
        rate_id_android = Application.identifier;
        gameManager = GetComponentInChildren<GameManager>();
        groundController = GetComponentInChildren<GroundController>();

        playerInfor = Player.GetComponent<Infomation>();
        uiManager = GetComponent<UIManager>();
        cameraController = GetComponentInChildren<CameraController>();
        audioController = GetComponent<AudioController>();
        initSkinComponent = GetComponent<InitSkinComponent>();

        shopController.SetActive(false);

        // Passing true only syncs the button icons with the static mute flags. It does not toggle
        // them.
        MusicController(true);
        SoundController(true);

        RemoveAdsObj.SetActive(false);

        UiGamePlay.SetActive(false);
        UiGameEnd.SetActive(false);

        UiButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);

        // Found by object name: objects named AdsManager and RateMeNow must exist. The AdsManager
        // object must also carry ConfigEnemy.
        ads = GameObject.Find("AdsManager").GetComponent<AdsManager>();
        ratenow = GameObject.Find("RateMeNow").GetComponent<RateMeNow>();

        configEnemy = GameObject.Find("AdsManager").GetComponent<ConfigEnemy>();

        ChooseSkin.SetActive(true);
        // GetInt returns 0 when the key is missing, so the first CatMat material is the default.
        // The saved index must be within CatMat.
        indexSkinPlayer = PlayerPrefs.GetInt(key_skin_player);
        CatPreview.sharedMaterial = gameManager.CatMat[indexSkinPlayer];

        // Must run before LoadSkin, which reads initSkinComponent.listMat.
        initSkinComponent.InitListMaterial();

        LoadSkin();
    }

    void Start()
    {
        if (!isReset)
        {
            DemoMap();
        }
        else
        {
            Play();
        }
    }

    void ActiveAds()
    {
        // With no network, the scene reloads right away. If ads are disabled, they are re-enabled
        // and the scene reloads. Otherwise only the interstitial is shown and this method does not
        // reload.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            LoadScene();
            return;
        }
        else if (!ads.isActiveAndEnabled)
        {
            ads.enabled = true;
            LoadScene();
        }
        else
            ads.ShowInter();
    }

    private void DetectError()
    {
        if (SceneManager.sceneCount > 2)
        {
            SceneManager.LoadScene(0);
            print("error");
            return;
        }
    }

    void DemoMap()
    {
        num = NumOfEnemy();

        isDemo = true;
        // In the demo, the player is hidden and the camera follows a demo target while enemies
        // play alone.
        Player.SetActive(false);
        CanvasMove.SetActive(false);
        UiButton.transform.GetChild(1).gameObject.SetActive(false);

        groundController.GetRandomMap(num); //SetRandom map
        gameManager.targetPoint.SetDefaultTargetAndGoTarget();
        gameManager.getEnemy(num);
        gameManager.GetComponent<GroundController>().ActiveScale();

        StartCoroutine(GenForeverDemo(5));

        cameraController.ChangeDemoTarget();
    }

    IEnumerator GenForeverDemo(float t)
    {
        while (isDemo)
        {
            yield return new WaitForSeconds(t);
            // Every 5 seconds, when at most one enemy is left in use, the old enemies are cleared
            // and a new random map and enemy set are built. The loop ends once isDemo is false or
            // Play stops all coroutines.
            if (gameManager.enemyPool.listUsed.Count <= 1)
            {
                num = NumOfEnemy();
                gameManager.KillAllEnemy();
                groundController.GetRandomMap(num); //SetRandom map
                gameManager.targetPoint.SetDefaultTargetAndGoTarget();
                gameManager.getEnemy(num);
                gameManager.GetComponent<GroundController>().ActiveScale();
                Resources.UnloadUnusedAssets();
            }
        }

    }

    int NumOfEnemy()
    {
        // The integer overload of Random.Range excludes its upper bound. With min_enemy 3 and
        // max_e 8, num is 3 to 7.
        num = UnityEngine.Random.Range(configEnemy.min_enemy, configEnemy.max_e);
        return num;
    }

    void Update()
    {
        // Back-to-quit works only on the demo and loss screens.
        if (isGameOver || isDemo)
        {
            QuitGame();
        }

        CountTimeToActiveSkill();
        DetectWin();
    }

    void QuitGame()
    {
        // The countdown keeps running on each frame this is called. Two Escape presses within 2
        // seconds quit. After 2 seconds, the next press shows the toast again.
        delayShowMss -= Time.deltaTime;

        if (delayShowMss < 0)
            quitBool = false;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (quitBool)
            {
                Application.Quit();
                print("App quit");
            }
            else
            {
                ToastPlugin.ToastHelper.ShowToast("Press back again to quit", false);
                delayShowMss = 2;
                quitBool = true;
            }
        }
    }

    public void PlayAgain()
    {
        PlayerPrefs.SetInt(key_skin_player, indexSkinPlayer);
        ActiveAds();
    }

    public void LoadScene()
    {
        // Build index 1 is unloaded and loaded again as an additive scene. The static isReset
        // makes the new copy start with Play.
        SceneManager.UnloadSceneAsync(1);
        SceneManager.LoadScene(1, LoadSceneMode.Additive);
    }

    public void Play()
    {
        isSetting = false;

        num = NumOfEnemy();

        Firebase.Analytics.FirebaseAnalytics.LogEvent("Click_Play", "Play", 1);

        Camera.main.transform.GetChild(0).gameObject.SetActive(false); //tắt âm thanh demo
        audioController.PlayMusicBackground();

        // Stops the demo loop and any pending AllowEnemyMove before the round is rebuilt.
        StopAllCoroutines();

        // Demo enemies are cleared before the new map and enemies are created.
        gameManager.KillAllEnemy();

        groundController.GetRandomMap(num); //SetRandom map
        gameManager.targetPoint.SetDefaultTargetAndGoTarget();
        gameManager.getEnemy(num);

        UiButton.transform.GetChild(0).gameObject.SetActive(false); //ẩn Ui demo
        UiButton.transform.GetChild(1).gameObject.SetActive(true); //hien Ui game

        CanvasMove.SetActive(true);

        isDemo = false;
        isWin = false;
        isGameOver = false;

        Player.SetActive(true);
        UIStartGame.SetActive(false);
        Player.GetComponent<Rigidbody>().isKinematic = false;

        // After 1 second, isPLay flips. In a freshly loaded scene it starts false, so the player
        // and skill timer start then.
        StartCoroutine(AllowEnemyMove(1));
        Resources.UnloadUnusedAssets();

        Player.transform.GetChild(4).gameObject.SetActive(false);
        isReset = true;
        UiGamePlay.SetActive(true);

        uiManager.UpdateCoundKill(0);

        ChooseSkin.SetActive(false);

        GetComponentInChildren<PlayerName>().UpdateName();

        // Saves the skin chosen in the preview, so GameManager and the next scene load use it.
        PlayerPrefs.SetInt(key_skin_player, indexSkinPlayer);
    }

    IEnumerator AllowEnemyMove(float time)
    {
        yield return new WaitForSeconds(time);
        gameManager.GetComponent<GroundController>().ActiveScale();
        // Flips rather than sets, so each completed run of this coroutine inverts isPLay.
        isPLay = !isPLay;
    }

    private void DetectWin()
    {
        // A win is detected when enemyParent has no children while the player is active. The isWin
        // guard makes this block run once per round.
        if (Player.activeSelf && !isWin && gameManager.enemyParent.transform.childCount == 0)
        {

            // Making the rigidbody kinematic freezes the player for the victory pose. Player child
            // 4 is shown here and hidden again by Play.
            Player.GetComponent<Rigidbody>().isKinematic = true;
            isWin = true;
            audioController.StopBgMusic();
            audioController.PlayOneHit(2, false);
            Player.transform.GetChild(4).gameObject.SetActive(true);
            UiGameEnd.SetActive(true);
            CanvasMove.SetActive(false);
            UiGamePlay.SetActive(false);
            // Rotating by 180 degrees turns the player around for the end screen.
            Player.transform.localRotation = Quaternion.Euler(0, 180, 0);
            UiButton.transform.GetChild(0).gameObject.SetActive(true);
            UiButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
            UiButton.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            UiButton.transform.GetChild(1).gameObject.SetActive(false);

            // A win always reports rank 1 with the player's kill count.
            uiManager.UpdateUiGameEnd(1, Player.GetComponent<Infomation>().countKill);


            Firebase.Analytics.FirebaseAnalytics.LogEvent("Player_top_win", "top_1_at_"+num, 1);
            Firebase.Analytics.FirebaseAnalytics.LogEvent("Player_kill_win", "kill_count_" + Player.GetComponent<Infomation>().countKill+"_num_"+num, Player.GetComponent<Infomation>().countKill);

            ratenow.ActiveRate();
        }
    }

    public void GameOver()
    {
        isGameOver = true;
        audioController.StopBgMusic();
        audioController.PlayOneHit(1, true);

        Handheld.Vibrate();

        UiGameEnd.SetActive(true);
        CanvasMove.SetActive(false);
        UiButton.transform.GetChild(0).gameObject.SetActive(true);
        UiButton.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        UiButton.transform.GetChild(1).gameObject.SetActive(false);
        UiButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);

        // Rank is the number of enemies still in use plus one. With 3 enemies left, the player
        // places 4th.
        uiManager.UpdateUiGameEnd(gameManager.enemyPool.listUsed.Count + 1, Player.GetComponent<Infomation>().countKill);

        Firebase.Analytics.FirebaseAnalytics.LogEvent("Player_top_Lose", "top_" + (gameManager.enemyPool.listUsed.Count + 1) + "_num_" + num, gameManager.enemyPool.listUsed.Count + 1);
        Firebase.Analytics.FirebaseAnalytics.LogEvent("Player_kill_Lose", "kill_" + Player.GetComponent<Infomation>().countKill + "_num_" + num, Player.GetComponent<Infomation>().countKill);
        UiGamePlay.SetActive(false);
        ChooseSkin.SetActive(true);

        Camera.main.transform.GetChild(0).gameObject.SetActive(true);//âm thanh demo
    }

    void CountTimeToActiveSkill()
    {
        // The cooldown is frozen until play starts and after the round ends.
        if (!isPLay || isGameOver || isWin)
            return;

        waitTimeSkillActive += Time.deltaTime;

        // The skill is blocked until a full 10 seconds has built up. After that, the timer is
        // clamped so the bar stays at 100.
        if (waitTimeSkillActive < maxTimeWaitActiveSkill)
        {
            blockActiveSkill = true;
        }
        else
        {
            waitTimeSkillActive = maxTimeWaitActiveSkill;
            blockActiveSkill = false;
        }

        // The division is in floating point: 5 seconds gives 5 * (100 / 10) = 50 percent.
        float currentPercent = waitTimeSkillActive * (100 / maxTimeWaitActiveSkill);
        uiManager.UpdateTimeActiveSkill(currentPercent);
    }

    public void ActiveSkill()
    {
        // Works only with a full bar during play. Firing resets the timer, so the bar starts
        // refilling from 0.
        if (!blockActiveSkill && isPLay)
        {
            playerInfor.SkillActive();
            waitTimeSkillActive = 0;
            audioController.PlayOneHit(4, false);
        }

    }

    /// <summary>
    /// Settings
    /// </summary>
    public void btnSetting()
    {
        // isSetting tracks whether the settings panel is open and picks the animator trigger to
        // fire.
        if (!isSetting)
            SettingObj.transform.GetChild(0).GetComponent<Animator>().SetTrigger("active");
        else
            SettingObj.transform.GetChild(0).GetComponent<Animator>().SetTrigger("disactive");

        isSetting = !isSetting;
    }

    public void RateUs()
    {
        Application.OpenURL("market://details?id=" + rate_id_android);
    }

    public void MusicController(bool isStart)
    {
        if (!isStart)
        {
            // Index 1 is the muted icon and index 0 the unmuted one. The icon is set from the old
            // state, and then the flag flips. If it was unmuted, the button shows the muted icon
            // and becomes muted.
            if (!isMuteMusic)
            {
                btnMusic.GetComponent<Image>().sprite = musiscSprite[1];
            }
            else
            {
                btnMusic.GetComponent<Image>().sprite = musiscSprite[0];
            }
            isMuteMusic = !isMuteMusic;
        }
        else
        {
            if (!isMuteMusic)
            {
                btnMusic.GetComponent<Image>().sprite = musiscSprite[0];
            }
            else
            {
                btnMusic.GetComponent<Image>().sprite = musiscSprite[1];
            }
        }
    }

    public void SoundController(bool isStart)
    {
        if (!isStart)
        {
            // Same icon convention as the music button: index 1 is muted and index 0 is unmuted.
            if (!isMuteSound)
            {
                btnSound.GetComponent<Image>().sprite = soundSprite[1];
            }
            else
            {
                btnSound.GetComponent<Image>().sprite = soundSprite[0];
            }
            isMuteSound = !isMuteSound;
        }
        else
        {
            if (!isMuteSound)
            {
                btnSound.GetComponent<Image>().sprite = soundSprite[0];
            }
            else
            {
                btnSound.GetComponent<Image>().sprite = soundSprite[1];
            }
        }
    }

    public void NextSkin()
    {
        // Wraps around: with 4 materials, index 3 goes to 0. Only the preview changes here. Play
        // and PlayAgain save the choice.
        if (indexSkinPlayer >= gameManager.CatMat.Length - 1)
        {
            indexSkinPlayer = 0;
        }
        else
            indexSkinPlayer++;

        CatPreview.sharedMaterial = gameManager.CatMat[indexSkinPlayer];
    }

    public void PreviousSkin()
    {
        // Wraps from 0 to the last material, for example 0 to 3 with 4 materials.
        if (indexSkinPlayer <= 0)
        {
            indexSkinPlayer = gameManager.CatMat.Length - 1;
        }
        else
            indexSkinPlayer--;

        CatPreview.sharedMaterial = gameManager.CatMat[indexSkinPlayer];
    }

    public void OpenShop()
    {
        // Flips isSetting, so the next btnSetting call sends the opposite animator trigger.
        isSetting = !isSetting;
        CanvasMove.SetActive(false);
        gameCanvas.SetActive(false);
        // The game camera and canvases are switched off while the shop, which has its own view, is
        // open.
        cameraObj.SetActive(false);
        shopController.SetActive(true);
        shopController.GetComponent<ShopController>().UpdateListMaterial();
    }

    public void CloseShop()
    {
        gameCanvas.SetActive(true);
        cameraObj.SetActive(true);
        shopController.SetActive(false);
        // After the shop closes, coins are refreshed and the saved skin choices are applied again
        // to the demo and player models.
        uiManager.UpdateCoinAfterRerard();
        LoadSkin();
    }

    /// <summary>
    /// Skin 
    /// </summary>
    void LoadSkin()
    {
        if (PlayerPrefs.HasKey("skin_stage"))
        {
            // The saved skin state is JSON parsed with LitJson. Each entry copies its use flag and
            // default material index into the slot arrays.
            skin = LitJson.JsonMapper.ToObject<ShopController.SkinObject>(PlayerPrefs.GetString("skin_stage"));

            for (int i = 0; i < skin.listSkinComponent.Count; i++)
            {
                skinUsed[i] = skin.listSkinComponent[i].isUse;
                indexSkin[i] = skin.listSkinComponent[i].indexDefault;
            }
        }

        // Fixed hierarchy paths: camera child 0/0/0 holds the demo model's accessory slots, and
        // player child 2/0 holds the player's accessory slots.
        GameObject demoSkin = Camera.main.transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
        GameObject playerSkin = Player.transform.GetChild(2).GetChild(0).gameObject;

        for (int i = 0; i < skinUsed.Length; i++)
        {
            // A used slot takes material listMat[i][indexDefault] on both models. With no saved
            // skin_stage, skin is never assigned, so this relies on every skinUsed entry being
            // false.
            if (skinUsed[i])
            {
                demoSkin.transform.GetChild(i).gameObject.SetActive(true);
                demoSkin.transform.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = initSkinComponent.listMat[i][skin.listSkinComponent[i].indexDefault];

                playerSkin.transform.GetChild(i).gameObject.SetActive(true);
                playerSkin.transform.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = initSkinComponent.listMat[i][skin.listSkinComponent[i].indexDefault];
            }
            else
            {
                demoSkin.transform.GetChild(i).gameObject.SetActive(false);
                playerSkin.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Dialog Reward
    /// </summary>
    public void ShowDialogMoreCoin()
    {
        dialogMoreCoin.SetActive(true);
    }

    public void ShowReward()
    {
        // The reward itself is given through ShopController by GetReward.
        ads.ShowReward();
    }

    public void CancelReward()
    {
        dialogMoreCoin.SetActive(false);
    }

    public void GetReward()
    {
        shopController.GetComponent<ShopController>().GetReward();
    }

    public void RemoveAds()
    {
        RemoveNow();
    }

    void OpenDialogRemoveAds()
    {
        RemoveAdsObj.SetActive(true);
    }

    public void CloseDialogRemoveAds()
    {
        RemoveAdsObj.SetActive(false);
    }

    public void RemoveNow()
    {
        // Purchases go through the IAP component on an object that must be named AdsCanvas.
        GameObject.Find("AdsCanvas").GetComponent<IAP>().BuyRemoveAds();
    }

    public void RestorePurchased()
    {        
        GameObject.Find("AdsCanvas").GetComponent<IAP>().RestorePurchases();
    }
}
