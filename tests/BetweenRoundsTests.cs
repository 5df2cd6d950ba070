/*
 * Drives the app between rounds: replaying after a loss, choosing a cat, buying and wearing shop
 * accessories, the coin balance at a price, rewarded-video coins, settings and mutes, the player's
 * name and quitting with back. Each test launches fresh and sends script lines such as "tap
 * Class.Method", "wait seconds", "drag dx dy", "type text" and "back". It then checks PlayerPrefs,
 * UI text and live objects. LoseARound leaves a round lost so that the replay tests start from the
 * game-over screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BetweenRoundsTests
{
    /// <summary>
    /// Waits 1.5 s after Play because, as RoundTests shows, the round is still not under way at 0.5
    /// s. The player is set 0.6 inside the right edge and dragged toward +x so it rolls off. The
    /// assert stops later steps from running if the loss didn't happen.
    /// </summary>
    static void LoseARound()
    {
        App.Run("tap SceneController.Play", "wait 1.5");
        App.Place(App.Player, App.ArenaHalfWidth - 0.6f, 0);
        App.Run("drag 200 0", "wait 4");
        Assert.True(App.Scene.isGameOver);
    }

    /// <summary>
    /// Runs once online and once offline. The ad is expected only online, but the scene reloads and
    /// a round starts in both cases.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PlayAgainReloadsTheSceneAndStartsARoundAtOnce(bool online)
    {
        App.Launch();
        App.Run("wait 3");
        LoseARound();
        // Set after the loss, which pays +0, so a reload that reset coins would show here.
        PlayerPrefs.SetInt("key_coin", 42);
        if (!online) Application.internetReachability = NetworkReachability.NotReachable;
        SceneController old = App.Scene;
        App.Run("tap SceneController.NextSkin", "tap SceneController.PlayAgain", "wait 0.1");
        Assert.Equal(online, App.Logged("UnityAds: show video"));
        // The old controller counts as null because Unity's == treats destroyed objects as null,
        // which shows the scene was reloaded.
        Assert.True(old == null);
        Assert.False(App.Scene.isDemo);
        Assert.True(App.Player.activeSelf);
        // One NextSkin from cat 0 gives 1, and PlayAgain saves it the way Play does.
        Assert.Equal(1, PlayerPrefs.GetInt("player_skin"));
        Assert.Equal(42, PlayerPrefs.GetInt("key_coin"));
        App.Run("wait 1.5");
        Assert.True(App.Scene.isPLay);
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void TheChosenCatIsSavedOnPlayAndWornByThePlayer()
    {
        App.Launch();
        // Two taps move from cat 0 to cat 2. The preview changes at once, but player_skin stays 0
        // until Play saves it as 2.
        App.Run("wait 0.1", "tap SceneController.NextSkin", "tap SceneController.NextSkin");
        MeshRenderer preview = App.Get<MeshRenderer>("CatModel");
        Assert.Equal("CatBlack", preview.sharedMaterial.name);
        Assert.Equal(0, PlayerPrefs.GetInt("player_skin"));
        App.Run("tap SceneController.Play", "wait 0.1");
        Assert.Equal(2, PlayerPrefs.GetInt("player_skin"));
        Assert.Equal("CatBlack", App.Player.transform.GetChild(1).GetComponent<MeshRenderer>().sharedMaterial.name);
    }

    [Fact]
    public void SkinChoiceWrapsAtBothEnds()
    {
        App.Launch();
        // PreviousSkin from the first cat wraps to the last (CatWhite), and NextSkin from there
        // wraps back to the first (CatOrange).
        App.Run("wait 0.1", "tap SceneController.PreviousSkin");
        Assert.Equal("CatWhite", App.Get<MeshRenderer>("CatModel").sharedMaterial.name);
        App.Run("tap SceneController.NextSkin");
        Assert.Equal("CatOrange", App.Get<MeshRenderer>("CatModel").sharedMaterial.name);
    }

    /// <summary>
    /// Coins are written before the shop opens, and the test expects ShopCoin to match them.
    /// </summary>
    static ShopController OpenShopWith(int coins)
    {
        PlayerPrefs.SetInt("key_coin", coins);
        App.Run("tap SceneController.OpenShop");
        return App.Get<ShopController>();
    }

    /// <summary>
    /// Walks Content, then the group's child, then the slot's child. In these tests group 0 slot 1
    /// previews Hat1 and group 2 slot 0 previews Nose0.
    /// </summary>
    static GameObject Item(int group, int slot)
    {
        return App.Get<ShopController>().transform.Find("Content").GetChild(group).GetChild(slot).gameObject;
    }

    [Fact]
    public void TheShopSellsEquipsAndUnequipsAccessoriesWornAfterClosing()
    {
        App.Launch();
        App.Run("wait 0.5");
        // The cat counter is 1-based, so one NextSkin from the first of four shows "2/4". Tapping
        // an item not yet bought previews it on the shop cat and shows the unlock button.
        ShopController shop = OpenShopWith(250);
        Assert.Equal("250", App.Text("ShopCoin"));
        App.Run("tap ShopController.NextSkin");
        Assert.Equal("2/4", App.Text("NumOfSkin"));
        App.Run("tap ItemController.btnItemClicked 0 1");
        GameObject unlock = shop.transform.Find("BtnUnlock").gameObject;
        Assert.True(unlock.activeSelf);
        Assert.Equal("Hat1", shop.transform.Find("PlayerShop").Find("SkinObj").GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.name);

        // 250 falls to 150, so this item costs 100. After the purchase, child 4 of the item hides,
        // the first child of child 1 shows, and the slot number is recorded in skin_stage's JSON.
        App.Run("tap ShopController.UnlockSkin");
        Assert.Equal(150, PlayerPrefs.GetInt("key_coin"));
        Assert.Equal("150", App.Text("ShopCoin"));
        Assert.False(unlock.activeSelf);
        Assert.False(Item(0, 1).transform.GetChild(4).gameObject.activeSelf);
        Assert.True(Item(0, 1).transform.GetChild(1).GetChild(0).gameObject.activeSelf);
        Assert.Contains("\"listBought\":[1]", PlayerPrefs.GetString("skin_stage"));

        // A bought item toggles on each tap and is not charged again.
        App.Run("tap ItemController.btnItemClicked 0 1");
        Assert.False(Item(0, 1).transform.GetChild(1).GetChild(0).gameObject.activeSelf);
        App.Run("tap ItemController.btnItemClicked 0 1");
        Assert.True(Item(0, 1).transform.GetChild(1).GetChild(0).gameObject.activeSelf);
        Assert.False(unlock.activeSelf);
        Assert.Equal(150, PlayerPrefs.GetInt("key_coin"));

        // Closing the shop puts the item on both the player and the title-screen cat. The other
        // accessory slot beside it stays off.
        App.Run("tap SceneController.CloseShop");
        Transform playerHat = App.Player.transform.GetChild(2).GetChild(0).GetChild(0);
        Transform demoHat = App.Get<MeshRenderer>("CatModel").transform.GetChild(0).GetChild(0);
        Assert.True(playerHat.gameObject.activeSelf && demoHat.gameObject.activeSelf);
        Assert.Equal("Hat1", playerHat.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal("Hat1", demoHat.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.False(App.Player.transform.GetChild(2).GetChild(0).GetChild(1).gameObject.activeSelf);

        // Reopened, the shop shows the first cat again, with its number.
        App.Run("tap SceneController.OpenShop");
        // The catMatPreview array is read through reflection to compare against the material
        // actually shown.
        Assert.Equal("1/4", App.Text("NumOfSkin"));
        Assert.Equal(App.Field<Material[]>(shop, "catMatPreview")[0], App.Get<MeshRenderer>("CatPreviewShop").sharedMaterial);
    }

    [Fact]
    public void APriceEqualToTheBalanceIsEnoughAndOneCoinLessIsNot()
    {
        // This item costs 60. With 59 the purchase is refused with a toast and nothing is charged
        // or recorded. With exactly 60 it goes through and leaves 0.
        App.Launch();
        App.Run("wait 0.5");
        OpenShopWith(59);
        App.Run("tap ItemController.btnItemClicked 1 0", "tap ShopController.UnlockSkin");
        Assert.True(App.Logged("Toast: Sorry, you do not have enough coin!"));
        Assert.Equal(59, PlayerPrefs.GetInt("key_coin"));
        Assert.DoesNotContain("\"listBought\":[0]", PlayerPrefs.GetString("skin_stage"));
        PlayerPrefs.SetInt("key_coin", 60);
        // The shop is closed and reopened so the retry starts after the balance of 60 has just
        // been written.
        App.Run("tap SceneController.CloseShop", "tap SceneController.OpenShop");
        App.Run("tap ItemController.btnItemClicked 1 0", "tap ShopController.UnlockSkin");
        Assert.Equal(0, PlayerPrefs.GetInt("key_coin"));
        Assert.Contains("\"listBought\":[0]", PlayerPrefs.GetString("skin_stage"));
    }

    [Fact]
    public void TheShopOpensAfterASceneReloadWithAnAccessoryOn()
    {
        // Puts on an accessory, loses and replays. The shop must then open with no errors and
        // still show Nose0 in its third accessory slot.
        App.Launch();
        App.Run("wait 0.5");
        OpenShopWith(100);
        App.Run("tap ItemController.btnItemClicked 2 0", "tap ShopController.UnlockSkin", "tap SceneController.CloseShop");
        LoseARound();
        App.Run("tap SceneController.PlayAgain", "wait 0.5", "tap SceneController.OpenShop");
        Assert.Empty(App.Errors);
        Assert.Equal("Nose0", App.Get<ShopController>().transform.Find("PlayerShop").Find("SkinObj").GetChild(2)
            .GetComponent<MeshRenderer>().sharedMaterial.name);
    }

    [Fact]
    public void ARewardedVideoPaysTenToNineteenCoinsAndCancelClosesTheDialog()
    {
        // Cancel only hides the dialog. A finished video, the default set in Launch, pays 10 to 19
        // on top of the 5 held, hence the range 15 to 24. The shop's coin text must show the new
        // sum.
        App.Launch();
        App.Run("wait 0.5");
        OpenShopWith(5);
        App.Run("tap SceneController.ShowDialogMoreCoin");
        GameObject dialog = App.Scene.dialogMoreCoin;
        Assert.True(dialog.activeInHierarchy);
        App.Run("tap SceneController.CancelReward");
        Assert.False(dialog.activeSelf);
        App.Run("tap SceneController.ShowDialogMoreCoin", "tap SceneController.ShowReward", "wait 1");
        Assert.False(dialog.activeSelf);
        int coins = PlayerPrefs.GetInt("key_coin");
        Assert.InRange(coins, 15, 24);
        Assert.Equal(coins.ToString(), App.Text("ShopCoin"));
    }

    [Fact]
    public void WithNoVideoReadyTheRewardGoesStraightOnWithoutCoins()
    {
        // With no video ready, nothing is paid, the log notes it, and the scene is still reloaded,
        // as the destroyed controller shows.
        App.Launch();
        App.Run("wait 0.5");
        OpenShopWith(5);
        UnityEngine.Advertisements.Advertisement.ready = false;
        SceneController old = App.Scene;
        App.Run("tap SceneController.ShowDialogMoreCoin", "tap SceneController.ShowReward", "wait 1");
        Assert.True(App.Logged("AdsLog: No rewardLoaded"));
        Assert.Equal(5, PlayerPrefs.GetInt("key_coin"));
        Assert.True(old == null);
    }

    [Fact]
    public void SettingsToggleThePanelTheMutesAndRateUsOpensTheStore()
    {
        // The two taps fire the panel's triggers in order, active then disactive. Music muted
        // before Play keeps BgMusic silent once the round starts. Unmuting switches the sprite
        // back. RateUs opens the store page built from Application.identifier.
        App.Launch();
        App.Run("wait 0.1", "tap SceneController.btnSetting", "tap SceneController.btnSetting");
        Assert.Equal(new[] { "active", "disactive" }, App.Get<Animator>("SettingPanel").triggers);
        App.Run("tap SceneController.MusicController", "tap SceneController.SoundController");
        Assert.True(SceneController.isMuteMusic && SceneController.isMuteSound);
        Assert.Equal("music_off", App.Get<Image>("BtnMusic").sprite.name);
        Assert.Equal("sound_off", App.Get<Image>("BtnSound").sprite.name);
        App.Run("tap SceneController.Play", "wait 0.1", "tap SceneController.ActiveSkill");
        Assert.False(App.Get<AudioSource>("BgMusic").isPlaying);
        App.Run("tap SceneController.MusicController");
        Assert.False(SceneController.isMuteMusic);
        Assert.Equal("music_on", App.Get<Image>("BtnMusic").sprite.name);
        App.Run("tap SceneController.RateUs");
        Assert.True(App.Logged("OpenURL: market://details?id=" + Application.identifier));
    }

    [Fact]
    public void ThePlayerNameIsSavedClearedAndShownOverThePlayer()
    {
        // The name is saved before the first wait so that the field starts with it. Typing nothing
        // removes the key rather than storing an empty string. The name typed before Play is shown
        // over the player.
        App.Launch();
        PlayerPrefs.SetString("player_name", "Saved");
        App.Run("wait 0.1");
        InputField field = App.Get<InputField>();
        Assert.Equal("Saved", field.text);
        App.Run("type Tom");
        Assert.Equal("Tom", PlayerPrefs.GetString("player_name"));
        App.Run("type");
        Assert.False(PlayerPrefs.HasKey("player_name"));
        App.Run("type Whiskers", "tap SceneController.Play");
        Assert.Equal("Whiskers", App.Get<PlayerName>().GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void BackTwiceWithinTwoSecondsQuits()
    {
        // The first back only toasts. After 2.5 s, past the two-second window, the next back
        // counts as a first press again. A press right after it quits, and Execute returns false.
        App.Launch();
        App.Run("wait 0.5");
        Assert.True(Host.Execute("back"));
        Assert.True(App.Logged("Toast: Press back again to quit"));
        App.Run("wait 2.5");
        Assert.True(Host.Execute("back"));
        Assert.False(Host.Execute("back"));
        Assert.True(App.Logged("App quit"));
    }
}
