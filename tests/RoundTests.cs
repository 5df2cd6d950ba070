/*
 * Exercises play within a round: starting, steering by drag, bumps and knockback, who gets credit
 * for a fall, the skill gauge, and the win and loss payouts. Most tests fix a small enemy count
 * with LaunchWithEnemies. They then use Place, relative to ArenaHalfWidth, to set up a collision
 * or a fall on purpose, wait in short steps, and read velocities, UI text and Infomation values.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    [Fact]
    public void PlayStartsARoundWithNamedEnemiesThatMoveAfterOneSecond()
    {
        App.Launch();
        App.Run("wait 2", "tap SceneController.Play");
        SceneController scene = App.Scene;
        Assert.False(scene.isDemo);
        Assert.True(App.Player.activeSelf);
        int count = App.Enemies.Count;
        ConfigEnemy config = App.Get<ConfigEnemy>();
        // The upper bound max_e − 1 shows the count is drawn with max_e excluded. The alive
        // counter adds one for the player.
        Assert.InRange(count, config.min_enemy, config.max_e - 1);
        Assert.Equal(count, App.NameTags.Distinct().Count());
        Assert.Equal((count + 1).ToString(), App.Text("AliveNumber"));
        Assert.Equal("0", App.Text("KillNumber"));
        Assert.Equal("No Name", App.Get<PlayerName>().GetComponentInChildren<Text>().text);

        Vector3 before = App.Enemies[0].transform.position;
        float floor = App.ArenaHalfWidth;
        // Enemies hold still for about the first second: at 0.5 s the round is not yet under way
        // and x is unchanged to two decimals, while by 1.5 s they move. Two seconds later the
        // arena has narrowed.
        App.Run("wait 0.5");
        Assert.False(scene.isPLay);
        Assert.Equal(before.x, App.Enemies[0].transform.position.x, 2);
        App.Run("wait 1");
        Assert.True(scene.isPLay);
        Assert.NotEqual(before, App.Enemies[0].transform.position);
        App.Run("wait 2");
        Assert.True(App.ArenaHalfWidth < floor);
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void DragSteersThePlayerAndAnEnemyBumpKnocksItBack()
    {
        // One enemy only. An upward drag means +z, a heading of 0, and the player's speed along z
        // must pass 1.5.
        App.LaunchWithEnemies(1, 2);
        App.Run("tap SceneController.Play", "wait 1.5", "drag 0 200", "wait 0.5");
        Assert.Equal(0, App.Heading, 0);
        Rigidbody body = App.Player.GetComponent<Rigidbody>();
        Assert.True(body.velocity.z > 1.5f && System.Math.Abs(body.velocity.x) < 0.2f);
        // Disabled and enabled again, the player still takes each drag once.
        App.Player.SetActive(false);
        App.Player.SetActive(true);
        var handlers = (System.Delegate)typeof(HedgehogTeam.EasyTouch.EasyTouch).GetField("On_Drag",
            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
        Assert.Single(handlers.GetInvocationList());
        App.Run("drag 200 0", "wait 0.2");
        Assert.Equal(90, App.Heading, 0);
        Assert.True(body.velocity.x > 1.5f);

        // An enemy right ahead: the bump pushes the player back, away from it, for timeDown seconds.
        Vector3 at = App.Player.transform.position;
        // An enemy 1.05 units ahead on +x. Within 0.06 s the player is moving back along −x, and
        // within a further 0.5 s it is heading +x again.
        App.Place(App.Enemies[0], at.x + 1.05f, at.z);
        App.Run("wait 0.06");
        Assert.True(body.velocity.x < 0);
        App.Run("wait 0.5");
        Assert.True(body.velocity.x > 1.5f);

        // A drag turns by the camera's yaw: trailing the player to the right, the camera looks a little right.
        App.Place(App.Enemies[0], at.x - 3, at.z - 3);
        App.Run("wait 1");
        float yaw = App.Yaw(App.Get<Camera>("Main Camera").transform);
        App.Run("drag 0 200");
        Assert.True(yaw > 1);
        Assert.Equal(yaw, App.Heading, 1);
    }

    [Fact]
    public void AnEnemyBumpedOffTheArenaCreditsThePlayer()
    {
        // More than 10 enemies, so the camera's 10 / enemies must not be cut to a whole number.
        App.LaunchWithEnemies(11, 12);
        App.Run("tap SceneController.Play", "wait 1.5");
        GameObject victim = App.Enemies[0];
        float edge = App.ArenaHalfWidth;
        // The other ten are lined up at x = −edge + 2, from z = −6.5 (i = 1) to 7 (i = 10), far
        // from the player, so only the victim is hit. The player starts 1.1 units from the victim,
        // and the drag right knocks it over the edge.
        for (int i = 1; i < 11; i++) App.Place(App.Enemies[i], -edge + 2, i * 1.5f - 8);
        App.Place(App.Player, edge - 1.6f, 0);
        App.Place(victim, edge - 0.5f, 0);
        // The victim has bumped off four cats (size 1.25): the player grows past 1.25, and the camera rises by at most 1.
        App.Info(victim).size = 1.25f;
        CameraController view = App.Get<CameraController>();
        float height = view.offset.y;
        App.Run("drag 200 0", "wait 3");

        Assert.DoesNotContain(victim, App.Enemies);
        Assert.False(victim.activeSelf);
        Infomation player = App.Info(App.Player);
        Assert.Equal(1, player.countKill);
        // With one kill the player's size is 1.5, and its scale grows past 1.
        Assert.Equal(1.5f, player.size);
        Assert.True(App.Player.transform.localScale.x > 1);
        Assert.Equal("1", App.Text("KillNumber"));
        Assert.Equal("11", App.Text("AliveNumber"));
        // 11 enemies plus the player, less the victim, leaves 11 alive. The field of view is 40 +
        // 10/11 × 6 ≈ 45.455. Integer division would give 10/11 = 0 and 40.
        Assert.Equal(40 + 10f / 11 * 6, App.Get<Camera>("Main Camera").fieldOfView, 3);
        Assert.Equal(height + 1, view.offset.y, 3);
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void AFallLongAfterTheLastBumpCreditsNobody()
    {
        // The player bumps the victim, then drags away. Three seconds later the victim is put past
        // the edge by hand. A fall that late credits no one, and the log says so.
        App.LaunchWithEnemies(2, 3);
        App.Run("tap SceneController.Play", "wait 1.5");
        GameObject victim = App.Enemies[0];
        float edge = App.ArenaHalfWidth;
        App.Place(App.Enemies[1], 0, -edge + 2);
        App.Place(App.Player, edge - 3.1f, 0);
        App.Place(victim, edge - 2, 0);
        App.Run("drag 200 0", "wait 0.2", "drag -200 0", "wait 3");
        App.Place(victim, edge + 1, 0);
        App.Run("wait 3");
        Assert.DoesNotContain(victim, App.Enemies);
        Assert.Equal(0, App.Info(App.Player).countKill);
        Assert.True(App.Logged("Enemy kill Itself"));
        Assert.Equal("2", App.Text("AliveNumber"));
    }

    [Fact]
    public void EnemyKnockbackPushesAwayFromTheHitterForTimeDown()
    {
        // a and b are set 0.9 apart with the player away at z = −4, so each pushes the other
        // outward at more than 1.5.
        App.LaunchWithEnemies(2, 3);
        App.Run("tap SceneController.Play", "wait 1.5");
        GameObject a = App.Enemies[0], b = App.Enemies[1];
        App.Place(App.Player, 0, -4);
        App.Place(a, 0, 0);
        App.Place(b, 0.9f, 0);
        App.Run("wait 0.04");
        Assert.True(a.GetComponent<Rigidbody>().velocity.x < -1.5f);
        Assert.True(b.GetComponent<Rigidbody>().velocity.x > 1.5f);
        // A hitter using its skill pushes with its whole attack power (10), not power less inertia.
        App.Run("wait 1");
        App.Info(b).SkillActive();
        App.Place(a, 0, 2);
        App.Place(b, 0.9f, 2);
        App.Run("wait 0.04");
        Assert.Equal(-10, a.GetComponent<Rigidbody>().velocity.x, 0);
    }

    [Fact]
    public void TheSkillChargesForTenSecondsAndGivesAHalfSecondBurst()
    {
        // The single enemy is set near the bottom edge, out of the way. After about five seconds
        // of movement the gauge reads about 0.5, and a tap at half charge does nothing.
        App.LaunchWithEnemies(1, 2);
        App.Place(App.Enemies[0], 0, -App.ArenaHalfWidth + 1);
        // Back and forth across the middle while the gauge charges.
        App.Run("tap SceneController.Play", "wait 1", "drag 0 200", "wait 2.5", "drag 0 -200", "wait 2.5");
        Image gauge = App.Get<Image>("ActiveSkillFill");
        Assert.Equal(0.5f, gauge.fillAmount, 1);
        Infomation player = App.Info(App.Player);
        App.Run("tap SceneController.ActiveSkill");
        Assert.False(player.activeSkill);
        // 5.1 s more fills the gauge to 1. Using it empties the gauge, raises the speed to 8 for
        // about half a second, and then the speed settles back to 1.8.
        App.Run("wait 2.5", "drag 0 200", "wait 2.6");
        Assert.Equal(1f, gauge.fillAmount);
        App.Run("tap SceneController.ActiveSkill");
        Assert.True(player.activeSkill);
        Assert.Equal(8f, player.normalSpeed);
        Assert.True(gauge.fillAmount < 0.1f);
        App.Run("wait 0.6");
        Assert.False(player.activeSkill);
        Assert.Equal(1.8f, player.normalSpeed, 2);
    }

    [Fact]
    public void WinningPaysFifteenAndShowsTheRatePrompt()
    {
        // The only enemy is set past the edge, so the player wins without a bump. Rank 1 pays 15,
        // and the win clip, the rate dialog and player child 4 appear.
        App.LaunchWithEnemies(1, 2);
        App.Run("tap SceneController.Play", "wait 1.5");
        App.Place(App.Enemies[0], App.ArenaHalfWidth + 1, 0);
        App.Run("wait 3");
        Assert.True(App.Scene.isWin);
        Assert.Equal("1", App.Text("Rank"));
        Assert.Equal("+15", App.Text("Coin"));
        Assert.Equal(15, PlayerPrefs.GetInt("key_coin"));
        Assert.Equal("win", App.Get<AudioSource>("OneHit").clip.name);
        Assert.False(App.Get<AudioSource>("BgMusic").isPlaying);
        Assert.True(App.Get<RateMeNow>().dialogRate.activeSelf);
        Assert.True(App.Player.transform.GetChild(4).gameObject.activeSelf);
    }

    [Fact]
    public void FallingOffLosesOnceWithRankAliveEnemiesPlusOne()
    {
        App.Launch();
        App.Run("tap SceneController.Play", "wait 1.5");
        // Set 0.6 inside the edge and dragged off, as in LoseARound. The rank is the number of
        // enemies still in play plus one.
        App.Place(App.Player, App.ArenaHalfWidth - 0.6f, 0);
        App.Run("drag 200 0", "wait 4");
        Assert.True(App.Scene.isGameOver);
        Assert.Equal((App.Enemies.Count + 1).ToString(), App.Text("Rank"));
        Assert.Equal("+0", App.Text("Coin"));
        // Single fails if the loss is logged twice, so the loss must be handled only once.
        Assert.Single(EngineHost.Log, l => l.Contains("Player_top_Lose"));
        Assert.True(App.Logged("Vibrate"));
        Assert.True(App.Get<Camera>("Main Camera").transform.GetChild(0).gameObject.activeSelf);
        Assert.True(EngineHost.Objects().First(g => g.name == "ChooseSkin").activeSelf);
    }

    /// <summary>
    /// UpdateUiGameEnd is called directly. Rank 1 with 3 kills pays 15 + 2 × 3 = 21, and rank 4
    /// with 3 kills pays 0 + 6 = 6. The total is expected to equal the payout, so the balance must
    /// be 0 after Launch.
    /// </summary>
    [Theory]
    [InlineData(1, 3, "+21", 21)]
    [InlineData(4, 3, "+6", 6)]
    public void EndCoinsAreFifteenForTheWinnerPlusTwoPerKill(int rank, int kills, string shown, int total)
    {
        App.Launch();
        App.Run("wait 0.1");
        App.Get<UIManager>().UpdateUiGameEnd(rank, kills);
        Assert.Equal(shown, App.Text("Coin"));
        Assert.Equal(total, PlayerPrefs.GetInt("key_coin"));
        Assert.Equal(total.ToString(), App.Text("CoinTotal"));
    }
}
