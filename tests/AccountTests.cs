/*
 * Drives the account flows of the Dama scene through Player commands and checks what Scene shows
 * or logs: sign-up, e-mail login, Facebook login and logout, and login from a stored token. SignUp
 * fills and submits the sign-up form with a fresh e-mail and returns it, so a later step can log
 * in with that address. ExtrasTests reuses SignUp and ProfileShown to reach a logged-in state.
 * Each test begins with Scene.Start, and only keepPrefs: true carries the stored prefs into a
 * restarted scene.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

/// <summary>Accounts against the stand-in server: sign up, log in, the stored token.</summary>
[Collection("server")]
public class AccountTests
{
    /// <summary>
    /// The first password field always gets "segredo" and senha2 goes into the confirmation field,
    /// so any other senha2 makes the two differ. The default name "Ana" is the one ProfileShown
    /// looks for.
    /// </summary>
    internal static string SignUp(string senha2 = "segredo", string nome = "Ana")
    {
        // A new Guid per call gives each sign-up its own e-mail, so repeated sign-ups across tests
        // never reuse an address.
        string email = Guid.NewGuid().ToString("N") + "@damas.test";
        Player.Do("call API.abrirJanelaCadastro");
        Player.Do("type InputCadastroNome " + nome);
        Player.Do("type InputCadastroEmail " + email);
        Player.Do("type InputCadastroSenha segredo");
        Player.Do("type InputCadastroSenha2 " + senha2);
        Player.Do("call API.Cadastrar");
        return email;
    }

    [Fact]
    public void StartShowsTheLoginScreenTheMenuAndTheLanguage()
    {
        Scene.Start("Dama");
        Assert.True(Scene.Shows("_telaLogin") && Scene.Shows("_telaMenu") && Scene.Shows("_idioma \"en\""));
        Assert.True(Scene.Logged("Firebase Messaging Initialized") && Scene.Logged("Ads initialized") && Facebook.Unity.FB.IsInitialized);
    }

    [Fact]
    public void FacebookLogInReachesTheProfileAndLogOutEndsAtTheLogin()
    {
        string nome = "Fb" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Environment.SetEnvironmentVariable("FACEBOOK_USER", nome);
        // The finally clears FACEBOOK_USER even when an assertion fails, so later tests don't see
        // this name.
        try
        {
            Scene.Start("Dama");
            Player.Do("call API.loginFacebook");
            // Advancing the player by 0.1 seconds lets the login call take effect before
            // IsLoggedIn is read.
            Player.Run(0.1f);
            Assert.True(Facebook.Unity.FB.IsLoggedIn);
            Player.Do("call Jogo.logarFacebook");
            Assert.True(Scene.Until(() => Scene.Shows("_nomePerfil \"" + nome + "\"")));
            Assert.True(Scene.Logged("Login via facebook"));
            Player.Do("call API.logout");
            Player.Run(0.1f);
            Assert.False(Facebook.Unity.FB.IsLoggedIn);
            Assert.True(Scene.Shows("_telaLogin"));
        }
        finally { Environment.SetEnvironmentVariable("FACEBOOK_USER", null); }
    }

    /// <summary>
    /// "Ana", a balance of 1000 and level "LV 1" are what a fresh SignUp with the default name
    /// leads to in these tests.
    /// </summary>
    internal static bool ProfileShown() => Scene.Shows("_nomePerfil \"Ana\"") && Scene.Shows("_saldo \"1000\"") && Scene.Shows("_txtNivel \"LV 1\"");

    [Fact]
    public void SignUpShowsTheServersErrorThenFillsTheProfile()
    {
        Scene.Start("Dama");
        SignUp("outra");
        // The mismatched "outra" confirmation must bring up the server's error message; Until
        // waits for it to show.
        Assert.True(Scene.Until(() => Scene.Shows("mensagemErro \"The passwords differ.\"")));
        // Only the confirmation field is retyped, and the other fields keep their earlier values,
        // so the second Cadastrar submits a matching pair.
        Player.Do("type InputCadastroSenha2 segredo");
        Player.Do("call API.Cadastrar");
        Assert.True(Scene.Until(ProfileShown));
        // The stored user id must be 36 characters long, the length of a Guid in its hyphenated
        // form.
        Assert.Equal(36, ObscuredPrefs.GetString("calmezo_idUsuario").Length);
    }

    [Fact]
    public void LogInRefusesAWrongPasswordAndTakesTheRightOne()
    {
        Scene.Start("Dama");
        string email = SignUp();
        Assert.True(Scene.Until(ProfileShown));
        // Restarting without keepPrefs drops the stored login, so the login window has to be used.
        Scene.Start("Dama");
        Player.Do("call API.abrirJanelaLogin");
        // The full path picks the login window's fields, whose names match the sign-up form's
        // fields.
        Player.Do("type _janelaLogin/Painel/campoEmail/InputCadastroEmail " + email);
        Player.Do("type _janelaLogin/Painel/campoSenha/InputCadastroSenha errada");
        Player.Do("call API.Login");
        Assert.True(Scene.Until(() => Scene.Shows("mensagemErro \"Wrong e-mail or password.\"")));
        Player.Do("type _janelaLogin/Painel/campoSenha/InputCadastroSenha segredo");
        Player.Do("call API.Login");
        Assert.True(Scene.Until(ProfileShown));
    }

    [Fact]
    public void AStoredTokenLogsInByItselfAndARefusedOneEndsAtTheLogin()
    {
        Scene.Start("Dama");
        SignUp();
        Assert.True(Scene.Until(ProfileShown));
        // keepPrefs: true keeps the stored token, so the profile comes back with no user action.
        Scene.Start("Dama", keepPrefs: true);
        Assert.True(Scene.Until(ProfileShown));
        // The token is overwritten with one the server refuses. The next start must then fall back
        // to the login screen and show no profile name.
        ObscuredPrefs.SetString("calmezo_token", "recusado-pelo-servidor");
        Scene.Start("Dama", keepPrefs: true);
        Assert.True(Scene.Until(() => Scene.Shows("_telaLogin")));
        Assert.False(Scene.Shows("_nomePerfil"));
    }
}
