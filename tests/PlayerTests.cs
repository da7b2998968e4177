/*
 * Starts every listed scene and checks that it prints a screen without logging an exception, then
 * plays one move by taps against the computer.
 */
using Xunit;

/// <summary>The start: each scene builds, runs and prints; the game is played by taps.</summary>
public class PlayerTests
{
    [Theory]
    [InlineData("Dama"), InlineData("Menu"), InlineData("Basics"), InlineData("Sequences"), InlineData("UITextGradient"),
     InlineData("UIEffectDialogDemo"), InlineData("EnhancedScrollerDemos"), InlineData("SimplyCameraExample"), InlineData("Teste")]
    public void EverySceneStartsAndPrintsItsScreen(string name)
    {
        Scene.Start(name);
        Assert.NotEmpty(Player.Screen());
        Assert.False(Scene.Logged("Exception"));
    }

    [Fact]
    public void TapsMoveAPieceAndTheComputerAnswers()
    {
        Scene.Start("Dama");
        Player.Do("call Jogo.comecarJogo 1");
        Player.Run(1);
        Assert.StartsWith("2  x   x   .", Player.Board().Split('\n')[3]);
        Player.Do("tap 2,2");
        Player.Do("tap 3,3");
        Player.Run(1);
        Assert.StartsWith("3    x   x ", Player.Board().Split('\n')[4]);
        Player.Run(3);
        Assert.Contains("jogo_movimentos_1 \"1\"", Player.Screen());
    }
}
