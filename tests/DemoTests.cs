/*
 * Runs the menu scene and several demo and library scenes in the player, and checks what they
 * show, log or move. The scenes cover the menu's wait screen, level choice and Facebook profile,
 * tweened cubes, a text colour gradient, a dialog, scroller cells, a camera example and a
 * board-grid scene. Some tests pass 0 to Scene.Start and then step frames themselves with
 * Player.Run. Timed checks advance the clock with Player.Run and compare positions to one decimal
 * place.
 */
using System;
using System.IO;
using System.Linq;
using Dama;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu scene and the demo and library scenes, each run from its player scene.</summary>
[Collection("server")]
public class DemoTests
{
    static Transform Obj(string name) => GameObject.Find(name).transform;

    [Fact]
    public void TheMenuWaitsForTheSignInSetsTheLevelLoadsTheGameAndOpensTheProfile()
    {
        Scene.Start("Menu", 0);
        // The first frame shows the wait screen, and the next frame must have hidden it.
        Player.Run(Player.FrameTime);
        Assert.Contains("_telaAguarde", Player.Screen());
        Player.Run(Player.FrameTime);
        Assert.DoesNotContain("_telaAguarde", Player.Screen());
        // Each pair maps the number passed to jogarContraComputador to the level it must set: 1
        // for beginner, 2 for intermediate and 0 for expert.
        foreach (var (dificuldade, level) in new[] { (1, Settings.Level.BEGINNER), (2, Settings.Level.INTERMEDIATE), (0, Settings.Level.EXPERT) })
        {
            Player.Do("call Menu.jogarContraComputador " + dificuldade);
            Player.Run(0.2f);
            Assert.Equal(level, Settings.level);
            Assert.NotNull(GameObject.Find("Jogo"));
            // The menu is restarted after each choice, so the next choice also starts from the
            // menu.
            Scene.Start("Menu");
        }
        Environment.SetEnvironmentVariable("FACEBOOK_USER", "Ana");
        try { Player.Do("call Menu.logarFacebook"); Player.Run(0.2f); }
        finally { Environment.SetEnvironmentVariable("FACEBOOK_USER", null); }
        Assert.True(Scene.Until(() => Scene.Shows("_nomePerfil \"Ana\"")));
    }

    [Fact]
    public void BasicsMovesBothCubesByTheOffsetAndBackForever()
    {
        Scene.Start("Basics", 0);
        Player.Run(1);
        // The third argument to Assert.Equal is the number of decimal places compared. CubeA is at
        // -2, 2 after one second, back at x 0 after two, and at x -2 again after seven, so the
        // motion repeats.
        Assert.Equal(-2, Obj("CubeA").position.x, 1);
        Assert.Equal(2, Obj("CubeA").position.y, 1);
        Assert.Equal(1, Obj("CubeB").position.x, 1);
        Player.Run(1);
        Assert.Equal(0, Obj("CubeA").position.x, 1);
        Player.Run(5);
        Assert.Equal(-2, Obj("CubeA").position.x, 1);
    }

    [Fact]
    public void SequencesRisesTurnsFlattensAndMovesAlongXThenYoyos()
    {
        Scene.Start("Sequences", 0);
        Player.Run(1);
        var cube = Obj("Cube");
        Assert.Equal(2, cube.position.y, 1);
        // After one second the cube has risen to y 2 and turned to 135 degrees about y. After two
        // seconds it is at x 4 with a y scale of 0.2. By 8.1 seconds it is back at the origin at
        // full scale.
        Assert.Equal(135, cube.eulerAngles.y, 0);
        Player.Run(1);
        Assert.Equal(4, cube.position.x, 1);
        Assert.Equal(0.2f, cube.localScale.y, 1);
        Player.Run(6.1f);
        Assert.Equal(0, cube.position.x, 1);
        Assert.Equal(0, cube.position.y, 1);
        Assert.Equal(1, cube.localScale.y, 1);
    }

    [Fact]
    public void TheTextGradientColoursEachGlyphsCornersEveryFrame()
    {
        Scene.Start("UITextGradient");
        // Each glyph's four corners get red, red, blue, blue by default. At angle 90 the order
        // becomes red, blue, blue, red.
        Assert.Contains("Text \"Damas\" vertex colours #FF0000 #FF0000 #0000FF #0000FF", Player.Screen());
        var text = GameObject.Find("Text").GetComponent<Text>();
        text.GetComponent<UITextGradient>().m_angle = 90;
        text.text = "Da";
        Player.Run(Player.FrameTime);
        // Two glyphs with four corners each give eight vertices.
        Assert.Equal(8, text.vertices.Count);
        Assert.Contains("vertex colours #FF0000 #0000FF #0000FF #FF0000", Player.Screen());
    }

    [Fact]
    public void TheDialogOpensClosesAndCapturesItsBackground()
    {
        Scene.Start("UIEffectDialogDemo");
        Player.Do("call Dialog.Open");
        Assert.Contains("Dialog (Open)", Player.Screen());
        Player.Do("call Dialog.CaptureBackground");
        Assert.NotNull(GameObject.Find("CapturedImage").GetComponent<RawImage>().texture);
        Player.Do("call Dialog.Close");
        Assert.Contains("Dialog (Close)", Player.Screen());
        // Close leaves the dialog shown in its closing state; Closed removes it from the screen.
        Player.Do("call Dialog.Closed");
        Assert.DoesNotContain("Dialog", Player.Screen());
    }

    [Fact]
    public void TheScrollerDemosCellViewsShowTheirData()
    {
        Scene.Start("EnhancedScrollerDemos");
        // Waits for the image cell to appear, then checks the other cells' texts at once.
        Assert.True(Scene.Until(() => Scene.Shows("cellImage [demo.png]")));
        foreach (var shown in new[] { "someTextText \"Lorem ipsum\"", "cellText \"Cell Data Index 42\"", "categoryText \"Best scores\"",
                                      "userNameText \"Ana\"", "userAvatarImage [avatar]", "userHighScoreText \"1,234,567\"" })
            Assert.Contains(shown, Player.Screen());
    }

    [Fact]
    public void TheCameraExampleShowsPhotosPlaysVideosAndLogsItsError()
    {
        Scene.Start("SimplyCameraExample");
        Player.Do("call SimplyCameraExample.TakePhoto");
        // With no camera file set, taking a photo logs an error.
        Assert.True(Scene.Until(() => Scene.Logged("Error: takePhoto")));
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        // The image is copied to a temp file under a fresh name; PickPhoto and TakeVideo read it
        // through CAMERA_FILE.
        File.WriteAllBytes(file, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources/avatar.png")));
        Environment.SetEnvironmentVariable("CAMERA_FILE", file);
        try
        {
            Player.Do("call SimplyCameraExample.PickPhoto");
            // Picking shows a 1x1 texture, and the video is handed to Handheld as a file URL.
            Assert.True(Scene.Until(() => Scene.Shows("[texture 1x1]")));
            Player.Do("call SimplyCameraExample.TakeVideo");
            Assert.True(Scene.Until(() => Handheld.playing == "file://" + file));
        }
        finally { Environment.SetEnvironmentVariable("CAMERA_FILE", null); }
    }

    [Fact]
    public void TesteDrawsTheGridPlaysTheAgentsMoveAndLogsTheNext()
    {
        Scene.Start("Teste");
        // Canvas must hold 64 children named "New Game Object", one per square of an
        // eight-by-eight grid.
        Assert.Equal(64, GameObject.Find("Canvas").transform.Cast<Transform>().Count(t => t.gameObject.name == "New Game Object"));
        string[] log;
        // Engine.log is copied under its lock before it is searched.
        lock (Engine.log) log = Engine.log.ToArray();
        Assert.Equal(48, log.Count(l => l.StartsWith("Posicao:")));
        Assert.Equal(2, log.Count(l => l.StartsWith("Movimento")));
        int moved = Array.FindIndex(log, l => l.StartsWith("Movimento"));
        // Fields 3 and 5 of the first Movimento line, split on spaces, must appear as "Posicao:
        // a,b " in some line after the one that follows it.
        Assert.Contains(log.Skip(moved + 2), l => l.StartsWith("Posicao: " + log[moved].Split(' ')[3] + "," + log[moved].Split(' ')[5] + " "));
    }
}
