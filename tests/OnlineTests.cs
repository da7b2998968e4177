/*
 * Checks online play against the node server: bot games, two-player games, the Brazilian capture
 * chain, friend challenges, and the server's alerts and errors. Ana is the in-process player,
 * driven through Scene and Player. The second player runs as an OtherPlayer process and is driven
 * by typed lines. Tests wait with Scene.Until or OtherPlayer.WaitFor, because server replies
 * arrive over real time. The "server" collection shares one Server fixture, whose address reaches
 * both players through GAME_SERVER.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>Online play, challenges and the server's messages, against the stand-in server.</summary>
[Collection("server")]
public class OnlineTests
{
    /// <summary>
    /// Starts a fresh scene, signs up under the name, and waits until the profile shows it.
    /// </summary>
    static void Profile(string nome)
    {
        Scene.Start("Dama");
        AccountTests.SignUp(nome: nome);
        Assert.True(Scene.Until(() => Scene.Shows("_nomePerfil \"" + nome + "\"")));
    }

    /// <summary>
    /// The e-mail is built from a new Guid, so every sign-up uses an address not used before.
    /// </summary>
    static void SignUp(OtherPlayer other, string nome) => other.Do("wait 1", "call API.abrirJanelaCadastro",
        "type InputCadastroNome " + nome, "type InputCadastroEmail " + Guid.NewGuid().ToString("N") + "@damas.test",
        "type InputCadastroSenha segredo", "type InputCadastroSenha2 segredo", "call API.Cadastrar", "wait 2");

    [Fact]
    public void AgainstTheServersBotMovesAndTurnsStayInStepUntilTheEnd()
    {
        Profile("Ana");
        // Ana stakes 100. The balance of 900 checked after abandoning reflects that stake.
        Player.Do("call Jogo.comecarJogoOnline 100");
        Assert.True(Scene.Until(() => Scene.Shows("_meuNome \"Ana\"")));
        Assert.True(Scene.Until(() => Scene.Shows("jogo_nome_1 \"Robot\"")));
        Player.Do("tap 2,2");
        Player.Do("tap 3,3");
        Assert.True(Scene.Until(() => Scene.Shows("jogo_movimentos_1 \"1\"")));
        Assert.True(Scene.Until(() => Scene.Logged("Mudei a vez para : 0")));
        // Ana's turn must have passed to player 0 without the client logging a loss of sync.
        Assert.False(Scene.Logged("FORA DE SINCRONISMO"));
        Player.Do("call Jogo.abandonarPartida");
        Assert.True(Scene.Until(() => Scene.Logged("ON FIM") && Scene.Shows("_saldo \"900\"")));
    }

    [Fact]
    public void TwoPlayersSeeEachOthersMovesReplayThemAfterFocusAndAbandoningEndsIt()
    {
        // Disposing at the end of the test kills Bia's process. Bia starts and waits first, so Ana
        // joins her game and sees Bia as player 0.
        using var bia = new OtherPlayer();
        SignUp(bia, "Bia");
        bia.Do("call Jogo.comecarJogoOnline 100");
        Assert.True(bia.WaitFor("Aguardar Jogadores"));
        Profile("Ana");
        Player.Do("call Jogo.comecarJogoOnline 100");
        Assert.True(Scene.Until(() => Scene.Shows("jogo_nome_0 \"Bia\"")));
        Assert.True(bia.WaitFor("Vamos começar"));

        bia.Do("tap 2,2", "tap 3,3");
        Assert.True(Scene.Until(() => Player.Board().Split('\n')[4].StartsWith("3    x   x")));
        Assert.True(Scene.Until(() => Scene.Logged("Mudei a vez para : 1")));
        Player.Do("tap 5,5");
        Player.Do("tap 4,4");
        bia.Do("wait 1", "board");
        Assert.True(bia.WaitFor("4  x   x   o   o"));

        // While Ana is unfocused, Bia jumps from 3,3 to 5,5. Ana's board must stay as it was until
        // focus returns.
        Player.Do("focus off");
        Assert.True(Scene.Until(() => Scene.Logged("Saida Temporaria")));
        bia.Do("wait 2", "tap 3,3", "tap 5,5");
        Assert.True(bia.WaitFor("Enviar mudar vez"));
        // A condition that never holds simply runs frames for about one second.
        Scene.Until(() => false, 1);
        Assert.StartsWith("3    x   x", Player.Board().Split('\n')[4]);
        Player.Do("focus on");
        // On return, the missed jump is replayed: a piece lands on row 5 and square 3,3 is
        // emptied.
        Assert.True(Scene.Until(() => Scene.Logged("ON VOLTE jogo") && Player.Board().Split('\n')[6].StartsWith("5    x   .   x")));
        Assert.StartsWith("3    x   .", Player.Board().Split('\n')[4]);

        Player.Do("call Jogo.abandonarPartida");
        bia.Do("wait 1", "screen");
        Assert.True(bia.WaitFor("_textoVitoria"));
        // Abandoning gives Bia the win, worth 20 points.
        Assert.Contains("_pontosGanhos \"20\"", bia.Output);
    }

    [Fact]
    public void UnderTheBrazilianRuleACaptureChainShowsWholeOnTheOtherBoard()
    {
        // Both players run the same lines, so both play under the Brasileira rule with a stake of
        // 100.
        string[] brasileira = { "call API.abrirJanelaConfiguracoes", "toggle Brasileira", "call Configuracoes.salvar", "call Jogo.comecarJogoOnline 100" };
        using var bia = new OtherPlayer();
        SignUp(bia, "Bia");
        bia.Do(brasileira);
        Assert.True(bia.WaitFor("Aguardar Jogadores"));
        Profile("Ana");
        foreach (var line in brasileira) Player.Do(line);
        Assert.True(bia.WaitFor("Vamos começar"));
        char At(int r, int c) => Player.Board().Split('\n')[r + 1][3 + 2 * c];
        // Counts handovers to player 1, locking the log as Scene.Logged does. Requiring exactly n
        // makes each step wait for its own turn change.
        bool Turns(int n) { lock (Engine.log) return Engine.log.Count(l => l.Contains("Mudei a vez para : 1")) == n; }

        bia.Do("tap 0,2", "tap 1,3");
        Assert.True(Scene.Until(() => At(1, 3) == 'x' && Turns(1)));
        Player.Do("tap 1,5");
        Player.Do("tap 2,4");
        Assert.True(bia.WaitFor("Mudei a vez para : 0"));
        bia.Do("wait 1", "tap 1,1", "tap 0,2");
        Assert.True(Scene.Until(() => At(0, 2) == 'x' && Turns(2)));
        Player.Do("tap 3,5");
        Player.Do("tap 4,4");
        Assert.True(bia.WaitFor("Mudei a vez para : 0"));
        // Bia jumps from 1,3 to 3,5 and then on to 5,3. The whole chain, with the path squares
        // emptied, must appear on Ana's board.
        bia.Do("wait 1", "tap 1,3", "tap 3,5", "tap 5,3");
        Assert.True(Scene.Until(() => At(5, 3) == 'x' && Turns(3)));
        Assert.Equal("....", "" + At(1, 3) + At(2, 4) + At(3, 5) + At(4, 4));
        Assert.False(Scene.Logged("PROIBIDO") || Scene.Logged("FORA DE SINCRONISMO"));
    }

    [Fact]
    public void AChallengeGoesToTheFriendWhoCanRefuseOrAcceptIt()
    {
        // Six Guid characters give each run names the server has not seen, for both friends.
        string ana = "Ana" + Guid.NewGuid().ToString("N").Substring(0, 6), bia = "Bia" + Guid.NewGuid().ToString("N").Substring(0, 6);
        using var other = new OtherPlayer(bia);
        other.Do("wait 1", "call Jogo.logarFacebook");
        Assert.True(other.WaitFor("Confirmar saldo"));
        // FACEBOOK_USER is set only while Ana starts and logs in, then cleared.
        Environment.SetEnvironmentVariable("FACEBOOK_USER", ana);
        try { Scene.Start("Dama"); Player.Do("call Jogo.logarFacebook"); }
        finally { Environment.SetEnvironmentVariable("FACEBOOK_USER", null); }
        Assert.True(Scene.Until(() => Scene.Shows("_nomePerfil \"" + ana + "\"")));

        Player.Do("press botaoAmigos");
        Assert.True(Scene.Until(() => Scene.Shows("texto1 \"" + bia + "\"")));
        // Pressing the friend before choosing a stake must give the error sound and throw no
        // exception.
        Player.Do("press Cell 0");
        Assert.True(Scene.Logged("Som: _somErro") && !Scene.Logged("Exception"));
        var row = GameObject.Find("Cell 0").GetComponent<Calmezo.ScrollerView>();
        var data = new Calmezo.ScrollerData { id = row.id, texto1 = bia, callback = row.callback };
        // The row is filled with another name and picture and then given Bia's data back. A second
        // later it must still show Bia.
        row.SetData(new Calmezo.ScrollerData { imgUrl = "https://graph.facebook.com/" + row.id + "/picture", texto1 = "Carla" });
        row.SetData(data);
        Scene.Until(() => false, 1);
        Assert.Contains("texto1 \"" + bia + "\"", Player.Screen());
        // A stake of 5000 brings up the not-enough-credit message instead of a challenge.
        Player.Do("toggle 5000");
        Player.Do("press Cell 0");
        Assert.True(Scene.Until(() => Scene.Shows("_mensagemIndisponivelCredito")));
        Player.Do("press botaoAmigos");
        Player.Do("toggle 100");
        Player.Do("press Cell 0");
        Assert.True(Scene.Until(() => Scene.Shows("_botoesDesafiante") && Scene.Shows("_nomeDesafiado \"" + bia + "\"")));
        other.Do("wait 1", "screen");
        Assert.True(other.WaitFor("_botoesDesafiado"));
        // Answer 2 refuses the challenge, while answer 1 later accepts it and opens the game with
        // Bia.
        other.Do("call Jogo.responderDesafio 2");
        Assert.True(Scene.Until(() => Scene.Shows("_botoesDesafioRecusado")));

        Player.Do("press botaoAmigos");
        Player.Do("press Cell 0");
        Assert.True(Scene.Until(() => Scene.Shows("_botoesDesafiante") && !Scene.Shows("_botoesDesafioRecusado")));
        Player.Do("call Jogo.cancelarDesafio");
        other.Do("wait 1", "screen");
        Assert.True(other.WaitFor("_janelaDesafioCancelado"));
        // Waiting 6 seconds, one more than the server's TEMPO_DESAFIO of 5, leaves the countdown
        // at "0".
        Scene.Until(() => false, 6);
        Assert.Equal("0", UnityEngine.Object.FindObjectOfType<Jogo>()._tempoResponderDesafio.text);

        Player.Do("press botaoAmigos");
        Player.Do("press Cell 0");
        Assert.True(Scene.Until(() => Scene.Shows("_botoesDesafiante")));
        other.Do("wait 1", "call Jogo.responderDesafio 1");
        Assert.True(Scene.Until(() => Scene.Shows("jogo_nome_1 \"" + bia + "\"")));
    }

    [Fact]
    public void TheServersAlertAndErrorsReachTheGame()
    {
        Scene.Start("Dama");
        // A version code of 0 is below the server's VERSAO_MINIMA of 1, which brings up the
        // new-version alert.
        UnityEngine.Object.FindObjectOfType<Jogo>().codigoVersao = 0;
        AccountTests.SignUp();
        Assert.True(Scene.Until(() => Scene.Shows("_textoAlerta \"Há uma nova versão do jogo.\"")));
        Player.Do("call Jogo.comecarJogoOnline 10");
        // Starting a second online game while the first is pending is answered with a "partida"
        // error.
        Player.Do("call Jogo.comecarJogoOnline 10");
        Assert.True(Scene.Until(() => Scene.Shows("Tipo de erro: partida")));
        Player.Do("call Jogo.abandonarPartida");

        // A stored token the server turns down sends the player back to the login screen and
        // clears the stored token.
        ObscuredPrefs.SetString("calmezo_token", "recusado");
        Player.Do("call Jogo.loginCalmezo recusado");
        Assert.True(Scene.Until(() => Scene.Shows("_telaLogin")));
        Assert.Equal("", ObscuredPrefs.GetString("calmezo_token"));
    }
}
