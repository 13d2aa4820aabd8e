using Xunit;

public class StartupTests
{
    [Fact]
    public void LoadingReachesHomeWithTheSongList()
    {
        var game = new Game().Start();
        string shown = game.Do("wait 3\nshow");
        Assert.Contains("scene: Home", game.Output);
        Assert.Contains("Opened(Clone)", shown);
        Assert.Contains("\"Summer Night\"", shown);
        Assert.Contains("Locked(Clone)", shown);
        Assert.Equal("0", Game.Text("Home/TopBar/Diamonds/Text"));
    }
}
