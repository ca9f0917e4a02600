using SpacePirates;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashEndsInTheMainMenuAndNewGameReachesSpace()
    {
        if (!GameRun.InOwnProcess(GetType())) return;
        Game1 game = GameRun.Play("wait menu\n10 A\nwait space\n60");
        Menu menu = GameRun.Get<Menu>(game, "MainMenu");
        Assert.Equal(4, menu.Tiles.Count);
        Assert.Equal(0, menu.CurrentItem);
        Assert.NotNull(GameRun.Get<localPlayer>(game, "LocalPlayer"));
    }
}
