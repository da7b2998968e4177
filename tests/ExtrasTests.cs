/*
 * Covers the shop, the free and VIP prize wheels, the gift, the profile photo, ads, invites, the
 * push token and ranking, each reached through the Dama scene. LoggedIn signs up a new user and
 * waits for the profile, leaving a balance of 1000 that the balance checks build on. Unreachable
 * points GAME_SERVER at an address where nothing answers, runs a claim, and checks that its button
 * hides and then comes back. Environment variables read by the running scene are cleared or
 * restored once the steps that need them are done.
 */
using System;
using System.IO;
using System.Linq;
using BestHTTP;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Shop, prize wheels, gift, photo, ads and rank, against the stand-in server.</summary>
[Collection("server")]
public class ExtrasTests
{
    static void LoggedIn()
    {
        // Prices are given as product=price pairs separated by semicolons. The variable is cleared
        // only after the profile shows.
        Environment.SetEnvironmentVariable("STORE_PRICES", "moedas1000=R$ 4,99;semanuncios=R$ 9,99;roletavip=R$ 2,99");
        Scene.Start("Dama", 0);
        Player.Run(Player.FrameTime);
        AccountTests.SignUp();
        Assert.True(Scene.Until(AccountTests.ProfileShown));
        Environment.SetEnvironmentVariable("STORE_PRICES", null);
    }

    /// <summary>
    /// Picks the first Roleta whose _tipo matches, such as "normal" or "vip", among all objects the
    /// engine holds.
    /// </summary>
    static Roleta Wheel(string tipo) => Engine.Objects.Select(o => o.GetComponent<Roleta>()).First(r => r != null && r._tipo == tipo);

    /// <summary>A claim made while the server can't be reached offers its button again.</summary>
    static void Unreachable(Action claim, string button)
    {
        // The old value is kept so that the finally can restore it, even when it was null.
        string server = Environment.GetEnvironmentVariable("GAME_SERVER");
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:1");
        try
        {
            claim();
            // Right after the claim the button is hidden. Once the request fails, it must come
            // back so the claim can be tried again.
            Assert.False(Scene.Shows(button));
            Assert.True(Scene.Until(() => Scene.Shows(button)));
        }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER", server); }
    }

    static AudioClip Played() => UnityEngine.Object.FindObjectOfType<Jogo>().GetComponent<AudioSource>().lastPlayed;

    [Fact]
    public void TheShopListsTheServersProductsWithPricesAndAPurchaseAnswersUnpaid()
    {
        Scene.Start("Dama", 0);
        Player.Run(Player.FrameTime);
        // Before any login, opening the shop plays the error sound and the shop screen stays
        // hidden.
        Player.Do("call Loja.abrirLoja");
        Assert.Equal("_somErro", Played().name);
        Assert.False(Scene.Shows("_telaLoja"));

        LoggedIn();
        Player.Do("call Loja.abrirLoja");
        Player.Run(0.1f);
        Assert.True(Scene.Shows("texto1 \"1000 moedas\"") && Scene.Shows("texto4 \"R$ 4,99\"") && Scene.Shows("_precoRoletaVip \"R$ 2,99\""));
        Player.Do("press Cell 0");
        // Billing.paid is not set here, so the first product answers PaymentDeclined and the VIP
        // wheel purchase only logs its error. The balance stays at 1000.
        Assert.True(Scene.Until(() => Scene.Shows("_textoResposta \"PaymentDeclined\"")));
        Player.Do("call Loja.comprarRoleta");
        Assert.True(Scene.Until(() => Scene.Logged("erro_compra_roletavip")));
        Assert.True(Scene.Shows("_saldo \"1000\""));
    }

    [Fact]
    public void PaidPurchasesAreValidatedByTheServer()
    {
        LoggedIn();
        Billing.paid = true;
        Player.Do("call Loja.abrirLoja");
        Player.Do("press Cell 0");
        // The first product raises the balance from 1000 to 2000. The third one removes ads and
        // stores "sim" under "noa".
        Assert.True(Scene.Until(() => Scene.Shows("_textoResposta \"Purchase complete!\"") && Scene.Shows("_saldo \"2000\"")));
        Player.Do("press Cell 2");
        Assert.True(Scene.Until(() => Scene.Shows("_textoResposta \"Ads removed.\"")));
        Assert.Equal("sim", ObscuredPrefs.GetString("noa"));
        Player.Do("call roletaGratis.exibirRoletaVip");
        Player.Do("call Loja.comprarRoleta");
        Assert.True(Scene.Until(() => Scene.Shows("_botaoColetar"), 8));
        // The prize is read only after the collect button shows, once the wheel has stopped.
        int premio = Wheel("vip").valorPremio;
        Player.Do("call roletaVIP.coletar");
        // The VIP prize is added to the balance of 2000; a prize of 500, for example, would show
        // 2500.
        Assert.True(Scene.Until(() => Scene.Shows("_saldo \"" + (2000 + premio) + "\"")));
    }

    [Fact]
    public void TheFreeWheelPaysItsPrizeOnceADayThenOpensTheVipWheel()
    {
        LoggedIn();
        Assert.True(Scene.Until(() => Scene.Shows("_botaoGirar")));
        Player.Do("call roletaGratis.girar");
        Assert.True(Scene.Until(() => Scene.Shows("_botaoColetar"), 8));
        var roleta = Wheel("normal");
        Assert.Contains("_valorPremio \"" + roleta.valorPremio + "\"", Player.Screen());
        // The first collect runs against the unreachable server and must offer the button again.
        // The second collect pays the prize onto the 1000 balance.
        Unreachable(() => Player.Do("call roletaGratis.coletar"), "_botaoColetar");
        Player.Do("call roletaGratis.coletar");
        Assert.True(Scene.Until(() => Scene.Shows("_saldo \"" + (1000 + roleta.valorPremio) + "\"")));
        Assert.True(Scene.Until(() => Scene.Shows("Text \"1 000 000\""), 5));
        Player.Do("call roletaGratis.exibirRoletaGratis");
        // After collecting, the wheel shows a countdown starting at 23:59, and a further collect
        // only adds "roleta" to the log.
        Assert.True(Scene.Until(() => Scene.Shows("_tempoGiro \"23:59:")));
        Player.Do("call roletaGratis.coletar");
        Assert.True(Scene.Until(() => { lock (Engine.log) return Engine.log.Contains("roleta"); }));
    }

    [Fact]
    public void TheGiftPlaysTheVideoThenCreditsFiftyCoinsAndCountsDownToTheNext()
    {
        LoggedIn();
        Player.Do("call Jogo.restart");
        Player.Run(Player.FrameTime);
        Assert.True(Scene.Until(AccountTests.ProfileShown));
        Player.Do("call Presente.exibirJanelaPresente");
        Assert.True(Scene.Until(() => Scene.Shows("_boxAssistir")));
        Player.Do("call Presente.assistir");
        Assert.True(Scene.Until(() => Scene.Shows("_boxColetar")));
        Unreachable(() => Player.Do("call Presente.coletar"), "_boxColetar");
        Player.Do("call Presente.coletar");
        // The gift adds 50 to the 1000 balance, giving 1050.
        Assert.True(Scene.Until(() => Scene.Shows("_saldo \"1050\"") && Scene.Shows("_respostaPresente \"Success!\"")));
        Player.Do("call Presente.exibirJanelaPresente");
        // The countdown to the next gift starts at 1439 minutes, just under a day.
        Assert.True(Scene.Until(() => Scene.Shows("_tempoPresente \"1439:5")));
        Assert.False(Scene.Logged("Exception"));
    }

    [Fact]
    public void APhotoIsPickedCroppedSquareAndUploadedOrTheCameraReportsItsError()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
        // These bytes are written to a temp .jpg file that escolherFoto reads through CAMERA_FILE.
        File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, 1, 44, 1, 144, 1, 1, 17, 0, 0xFF, 0xD9, 0, 0, 0, 0, 0, 0, 0 });
        LoggedIn();
        Assert.True(Scene.Shows("_janelaAlterarFoto"));
        Player.Do("call API.TirarFoto");
        // Taking a photo with no camera file set logs an error.
        Assert.True(Scene.Until(() => Scene.Logged("Error: takePhoto")));
        Environment.SetEnvironmentVariable("CAMERA_FILE", file);
        try
        {
            Player.Do("call API.escolherFoto");
            // The picked image shows at 300x300 with a save button. Sending it shows a reply and
            // puts an image of the same size on the profile photo.
            Assert.True(Scene.Until(() => Scene.Shows("_fotoAlterar [300x300]") && Scene.Shows("_botaoSalvarFoto")));
            Player.Do("call API.enviarFoto");
            Assert.True(Scene.Until(() => Scene.Shows("_respostaFoto") && Scene.Shows("_fotoPerfil [300x300]")));
            Player.Do("call API.escolherFoto");
            Assert.True(Scene.Until(() => Scene.Shows("_botaoSalvarFoto")));
        }
        finally { Environment.SetEnvironmentVariable("CAMERA_FILE", null); }
        Player.Do("call Jogo.recarregarFotoPrincipal");
        // After CAMERA_FILE is cleared, reloading the main photo loads it from the server again.
        Assert.True(Scene.Until(() => Scene.Shows("_fotoPerfil [zaltevel-")));
    }

    [Fact]
    public void PlayersPhotosLoadFromTheServerAndAFailedLoadShowsNoPhoto()
    {
        LoggedIn();
        Assert.True(Scene.Until(() => Scene.Shows("_fotoPerfil [zaltevel-")));
        string server = Environment.GetEnvironmentVariable("GAME_SERVER");
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:1");
        try
        {
            Player.Do("call Jogo.recarregarFotoPrincipal");
            // With the server unreachable, the reload falls back to the _semFoto image.
            Assert.True(Scene.Until(() => Scene.Shows("_fotoPerfil [_semFoto]")));
        }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER", server); }
    }

    [Fact]
    public void InviteInterstitialBannerAndPushToken()
    {
        // REMOTE_CONFIG sets tamanho_banner to 2 for this start only, and the scene must log a
        // 320x100 banner.
        Environment.SetEnvironmentVariable("REMOTE_CONFIG", "tamanho_banner=2");
        try { Scene.Start("Dama"); }
        finally { Environment.SetEnvironmentVariable("REMOTE_CONFIG", null); }
        Assert.True(Scene.Until(() => Scene.Logged("Banner 320x100")));
        // The stored push id must be 32 characters long.
        Assert.Equal(32, ObscuredPrefs.GetString("id_push").Length);
        Player.Do("call Jogo.convidarAmigo");
        Assert.True(Scene.Logged("Facebook: share https://play.google.com/store/apps/details?id=com.calmezo.damasbrasil"));
        Player.Do("call Jogo.comecarJogo 1");
        Player.Do("call Jogo.abandonarPartida");
        // Abandoning a match shows an interstitial. With "noa" set to "sim", the second abandon
        // shows none, so the line appears in the log exactly once.
        Assert.True(Scene.Logged("Interstitial shown"));
        ObscuredPrefs.SetString("noa", "sim");
        Player.Do("call Jogo.comecarJogo 1");
        Player.Do("call Jogo.abandonarPartida");
        lock (Engine.log) Assert.Single(Engine.log, l => l == "Interstitial shown");
    }

    [Fact]
    public void RankHandsTheServersReplyToItsCallback()
    {
        LoggedIn();
        string reply = null;
        // rank gets the stored user id and the name, and the callback keeps the reply's raw text.
        // The test waits until reply is set, then looks for its own id in that text.
        Calmezo.API.rank("1", "geral", "online", ObscuredPrefs.GetString("calmezo_idUsuario"), "Ana", (req, resp) => reply = resp.DataAsText);
        Assert.True(Scene.Until(() => reply != null));
        Assert.Contains("\"idUsuario\":\"" + ObscuredPrefs.GetString("calmezo_idUsuario") + "\"", reply);
    }
}
