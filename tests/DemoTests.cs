using System.Linq;
using UnityEngine;
using Xunit;

public class DemoTests
{
    [Fact]
    public void TitleScreenRunsADemoRoundThatRefillsItself()
    {
        App.Launch();
        App.Run("wait 3");
        Assert.True(App.Scene.isDemo);
        // The demo starts before the remote config arrives, so ConfigEnemy's defaults (10 to 20) choose.
        int count = App.Enemies.Count;
        Assert.InRange(count, 10, 19);
        Assert.Equal((count + 1).ToString(), App.Text("AliveNumber"));
        Assert.Equal(count, App.NameTags.Distinct().Count());
        Vector3 before = App.Enemies[0].transform.position;
        App.Run("wait 2");
        Assert.NotEqual(before, App.Enemies[0].transform.position);
        Assert.Empty(App.Errors);

        // The arena shrinks for 70 s; balls fall off, and with one or none left the demo fills it again.
        int fewest = count;
        bool refilled = false;
        for (int i = 0; i < 80 && !refilled; i++)
        {
            App.Run("wait 2");
            refilled = App.Enemies.Count > fewest;
            fewest = System.Math.Min(fewest, App.Enemies.Count);
        }
        Assert.True(refilled);
        Assert.True(fewest < count);
        Assert.True(App.Scene.isDemo);
    }
}
