/*
 * Checks offline play in the Dama scene: saved settings and rule choice, play against the
 * computer, the turn timer, the in-game menu, the popup and quitting. Each test starts the scene
 * on fresh prefs and drives it through Player commands. Afterwards it reads the screen, the board
 * printout, the engine log or game fields. Private fields of Jogo are read by reflection through
 * Field.
 */
using System;
using System.Reflection;
using Dama;
using UnityEngine;
using Xunit;

/// <summary>Settings, play against the computer and the back key, in the player's Dama scene.</summary>
public class OfflineTests
{
    /// <summary>
    /// Reads a private instance field by name. If no such field exists, GetField returns null and
    /// the GetValue call then throws a NullReferenceException.
    /// </summary>
    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    [Fact]
    public void TheDefaultRuleFollowsTheLanguageAndTheSavedRuleIsTheOneJogoPlays()
    {
        // The language variable is set only around Scene.Start, so the default rule is chosen at
        // start-up. The finally clears it so later tests start without it.
        Environment.SetEnvironmentVariable("DEVICE_LANGUAGE", "Portuguese (Brazil)");
        try { Scene.Start("Dama"); }
        finally { Environment.SetEnvironmentVariable("DEVICE_LANGUAGE", null); }
        Player.Do("call API.abrirJanelaConfiguracoes");
        // With that language, the Brasileira rule is the one switched on by default.
        Assert.Contains("Brasileira (on)", Player.Screen());
        Player.Do("toggle Russa");
        // Muting here is checked twice later: no "Som:" line may be logged during play, and
        // audioAtivo must still be 0 after a restart.
        Player.Do("slider _audio 0");
        Player.Do("call Configuracoes.salvar");
        // The argument picks the computer's level: 2 gives INTERMEDIATE here, and 3 gives EXPERT
        // in the next test.
        Player.Do("call Jogo.comecarJogo 2");
        // After saving with Russa toggled, the game logs type 3 and sets long and backward moves
        // without greedy jumps.
        Assert.True(Scene.Logged("Definir tipo 3"));
        Assert.True(Settings.longMove && Settings.backwardMove && !Settings.greedyJump);
        Assert.Equal(Settings.Level.INTERMEDIATE, Settings.level);
        Player.Run(0.5f);
        Player.Do("tap 2,2");
        Player.Do("tap 3,3");
        Assert.True(Scene.Until(() => Scene.Shows("jogo_movimentos_1 \"1\"")));
        Assert.False(Scene.Logged("Som:"));
        Player.Do("call Jogo.restart");
        Player.Run(1);
        Assert.Equal(0, UnityEngine.Object.FindObjectOfType<Configuracoes>().audioAtivo);

        // The online game's rule after an offline one: a capture into the last column crowns, as on a fresh start.
        Player.Do("call Jogo.definirTipoJogo 3");
        // Player 1 gets a normal piece on 5,5 and the landing square 7,7 is emptied, so the move
        // built with true lands on the last row and column.
        var pieces = new BoardEight().pieces;
        pieces[5][5] = PieceType.PLAYER_1_NORMAL;
        pieces[7][7] = PieceType.EMPTY_SQUARE;
        new Move(5, 5, 7, 7, true).perform(pieces);
        Assert.Equal(PieceType.PLAYER_1_KING, pieces[7][7]);
    }

    [Fact]
    public void AWrongTapShowsThePiecesThatMayMoveAndEscapeOpensTheGameMenu()
    {
        Scene.Start("Dama");
        Player.Do("call Jogo.comecarJogo 3");
        Player.Run(0.5f);
        Assert.Equal(Settings.Level.EXPERT, Settings.level);
        Player.Do("tap 1,1");
        Assert.StartsWith("2  x   x!  .", Player.Board().Split('\n')[3]);
        Assert.Contains("_somErro", UnityEngine.Object.FindObjectOfType<Jogo>().GetComponent<AudioSource>().lastPlayed.name);
        // The menu is shown only after frames run, hence the short Run before checking the screen.
        Player.Do("key Escape");
        Player.Run(0.1f);
        Assert.Contains("_janelaMenuEmJogo", Player.Screen());
        Player.Do("call Jogo.abandonarPartida");
        Player.Run(0.1f);
        Assert.Contains("_telaMenu", Player.Screen());
        Assert.DoesNotContain("_telaJogo", Player.Screen());
    }

    [Fact]
    public void TheGameEndsWhenASideCannotMoveOrTheTurnTimeRunsOut()
    {
        Scene.Start("Dama");
        var jogo = UnityEngine.Object.FindObjectOfType<Jogo>();
        Player.Do("call Jogo.comecarJogo 1");
        // Plays up to 300 one-second rounds until the game-over window appears. A move is tapped
        // only on player 1's turn and while no piece is animating.
        for (int i = 0; i < 300 && !Scene.Shows("_janelaGameOver"); i++)
        {
            var board = Field<BoardEight>(jogo, "board");
            if (Field<Board.Turn>(jogo, "turn") == Board.Turn.PLAYER_1 && !Field<bool>(jogo, "isMoving"))
            {
                var moves = board.getLegalMoves(Board.Turn.PLAYER_1);
                // During a capture chain, play continues from the current move's jumps. If
                // getLegalJumpsFrom returns null, the ?? falls back to the first legal move.
                var m = board.currentMove != null && board.currentMove.isJump
                    ? board.getLegalJumpsFrom(Board.Turn.PLAYER_1, board.currentMove)?[0] ?? moves[0] : moves[0];
                Player.Do("tap " + m.fromRow + "," + m.fromCol);
                Player.Do("tap " + m.toRow + "," + m.toCol);
            }
            Player.Run(1);
        }
        Assert.True(Scene.Shows("_textoVitoria") || Scene.Shows("_textoDerrota"));
        Assert.True(Scene.Logged("GAME OVER"));

        Player.Do("call Jogo.comecarJogo 1");
        Player.Run(1);
        Player.Do("tap 2,2");
        Player.Do("tap 3,3");
        Player.Run(3);
        Assert.True(Scene.Shows("jogo_movimentos_1 \"1\""));
        // The 3 seconds already run count toward the turn time. For example, with tempoJogada 30
        // this runs 27 more seconds, and the game must not be over yet. The next 5 seconds go past
        // the limit, which counts as a loss.
        Player.Run(jogo.configuracoes.tempoJogada - 3);
        Assert.False(Scene.Shows("_janelaGameOver"));
        Player.Run(5);
        Assert.True(Scene.Shows("_textoDerrota"));
    }

    [Fact]
    public void EscapeOnTheMenuQuitsAndAPopupOpensUnderTheCanvas()
    {
        Scene.Start("Dama");
        Player.Do("call PopupOpener.OpenPopup");
        Player.Run(0.5f);
        // Carriage returns are stripped so that the match on the indented "Popup(Clone)" line also
        // works on Windows line endings.
        Assert.Contains("  Popup(Clone)\n", Player.Screen().Replace("\r", ""));
        Assert.Same(GameObject.Find("Canvas").transform, GameObject.Find("Popup(Clone)").transform.parent);
        Player.Do("key Escape");
        Player.Run(0.1f);
        Assert.True(Engine.quit);
    }
}
