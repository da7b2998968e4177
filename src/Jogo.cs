/*
 * Runs a checkers client in Unity. It logs in through Facebook or a stored account token and keeps
 * one Socket.IO connection whose named events drive the screens, challenges, matchmaking and
 * online matches. It also runs offline games against a local alpha-beta opponent. The current
 * screen is kept as a string in configuracoes.tela, which Update, the focus handling and the
 * disconnect handling read to decide what to do. Moves come from square taps or server events and
 * pass through realizarMovimento, concluirMovimento and changeTurn, while a shared tick counter
 * keeps online events in order. Board squares are built once and later found by their "Casa
 * row,col" names, and a delayed redraw brings them back in line with the board model after each
 * animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dama;
using UnityEngine.SceneManagement;
using BestHTTP.SocketIO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Analytics;
using Facebook.Unity;
using I2.Loc;
using BestHTTP;
using Firebase.Analytics;
using CodeStage.AntiCheat.ObscuredTypes;
using Calmezo;
using Firebase.Messaging;
using Firebase;
using DG.Tweening;

public class Jogo : MonoBehaviour
{
    public Text _idioma;

    public Roleta roletaGratis;
    public Configuracoes configuracoes;
    public AudioClip[] _somMovimento;
    public AudioClip _somSucesso, _somErro, _somSelecionar, _somCaptura, _somCountDown, _somFanfarra;
    /// <summary>
    /// versao and codigoVersao are sent with every login emit, and versao is also sent with error
    /// reports.
    /// </summary>
    public string versao;
    public int codigoVersao = 0, codigoJogo = 0;

    /// <summary>
    /// Only indexes 1 to 4 are used here: overlay pieces for player 1 normal, player 2 normal,
    /// player 1 king and player 2 king that slide between squares during a move animation.
    /// </summary>
    public GameObject[] pedraTemp;
    public Text _nomePerfil;
    public Text _saldo;
    public Image _fotoPerfil;
    public GameObject boxTabuleiro, casa;
    public GameObject _telaMenu, _telaJogo, _telaAguarde, _telaPerfil, _tabuleiro;

    public Image jogo_progresso, jogo_turno;
    public Text jogo_nome_0, jogo_movimentos_0, jogo_pecas_0;
    public Image jogo_foto_0;
    public Text jogo_nome_1, jogo_movimentos_1, jogo_pecas_1;
    public Image jogo_foto_1;
    /// <summary>
    /// Per-seat counters indexed by player number 0 or 1; reiniciarJogo and OnVolte recreate them,
    /// and concluirMovimento indexes them with the mover's number.
    /// </summary>
    int[] total_movimentos, total_pecas;
    public Image[] _fotosRobos;
    public GameObject _botaoCancelarAguardando, _telaAguardeAdversario, _janelaVerificandoDisponibilidade, _janelaDesafioCancelado, _janelaDesafio, _botoesDesafiado, _botoesDesafiante, _desafioAceito, _botoesDesafioRecusado;
    public Image _iconeRegraDesafio, _fotoDesafiante, _fotoDesafiado;
    public Text _nomeDesafiante, _nomeDesafiado;
    /// <summary>
    /// Seconds shown by the challenge countdown; set by both the "td" and "jdes" events before the
    /// countdown restarts.
    /// </summary>
    private int segundosDesafio;
    private string idDesafio;
    public Text _apostaDesafio, _tempoResponderDesafio;
    public GameObject _mensagemVerificandoDisponiblidade, _mensagemIndisponivelCredito, _mensagemIndisponivel;
    public GameObject _janelaAmigos;
    public ControlAvatars controleAvatar;
    public GameObject _janelaErroDeConexao;
    public Text _tempoJogo;
    public GameObject _janelaMenuEmJogo, _janelaGameOver, _textoVitoria, _textoDerrota, _dadosPartidaOnline;
    public Text _tempoTotalJogo, _valorAposta, _pontosGanhos;

    public GameObject _telaAlerta;
    public Text _tituloAlerta, _textoAlerta, _botaoOkAlerta, _botaoCancelarAlerta;
    public GameObject _alertaDeTexto;
    public Image _imagemAlerta;
    /// <summary>
    /// Link and reset flag of the alert currently on screen; exibirTextoAlerta clears both so
    /// values from an earlier server alert do not carry over.
    /// </summary>
    string linkAlerta;
    bool alertaForcarReset;

    /// <summary>
    /// manager is replaced on every call to conectarServidor; socket is only assigned in
    /// OnConnection, so emits made before the first connection reach a null field.
    /// </summary>
    SocketManager manager;
    Socket socket;
    GameObject[] casas;
    /// <summary>
    /// Board model shared by the game-flow methods. It is replaced when a game starts and also by
    /// montarTabuleiro on the first build of the squares.
    /// </summary>
    private Dama.BoardEight board;
    private Dama.Board.Turn turn;
    /// <summary>
    /// True from the start of realizarMovimento's animation step until concluirMovimento finishes;
    /// it blocks piece selection and makes executarMudarVez wait.
    /// </summary>
    private bool isMoving;
    /// <summary>
    /// View of the square that holds the moving piece. After each move it points at the
    /// destination, so a capture chain continues from where the piece landed.
    /// </summary>
    private Casa casaSelecionada;
    private int meuPing = 300, maxPing = 12;
    /// <summary>
    /// jogandoOnline selects the network path in move, turn and timeout handling; jogando only
    /// drives the clock in Update.
    /// </summary>
    private bool jogandoOnline;
    private bool jogando;
    public string meuCodigoUsuario, meuNome, meuToken;
    private string meuFacebook;
    private int meusPontosRank;
    int tipoJogo;
    public Loja loja;
    /// <summary>
    /// logarViaFacebook picks the login branch in OnConnection. fechandoOJogo is set on quit so
    /// that OnDisconnect does not reconnect or show an error.
    /// </summary>
    bool abriuLoja, logarViaFacebook, fechandoOJogo;
    /// <summary>
    /// Sequence number of the last applied online event. OnComecar sets it to 1, server "m" and
    /// "mv" events are applied only when they carry tickAtual + 1, and OnVolte replays stored ticks
    /// above it.
    /// </summary>
    int tickAtual;
    /// <summary>
    /// Side this client controls: PLAYER_1 for seat 0, PLAYER_2 otherwise. Taps are rejected while
    /// turn differs from it.
    /// </summary>
    Dama.Board.Turn meuTurno;
    /// <summary>
    /// Seat of this client, 0 or 1. It indexes the per-seat counters, chooses the board rotation
    /// and is compared with the winner in OnFim.
    /// </summary>
    int meuNumero;
    List<object> listaObjectJogadoresPartida;
    string idPartida;
    int totalJogadores;
    private float startPing;
    int contadorPing, somaPing, maiorPing, menorPing;
    /// <summary>
    /// Set once montarTabuleiro has created the 64 square objects; later games only redraw them.
    /// </summary>
    bool tabuleiroMontado;
    private float startTime;
    private bool logado;
    /// <summary>
    /// Set when the server reports an online opponent driven by this client. This client then
    /// computes and sends PLAYER_2's moves as player 1 and ignores incoming "m" events.
    /// </summary>
    private bool jogandoComBot;
    /// <summary>
    /// Handle of the running turn countdown so it can be stopped before a new one starts;
    /// StopCoroutine on a null handle throws, which the surrounding try blocks absorb.
    /// </summary>
    private Coroutine coroutineJogada;
    /// <summary>
    /// Legal moves for the side to move. A null value is read as "no moves left" and ends the game.
    /// </summary>
    private List<Move> movimentosLegais;
    /// <summary>
    /// Consecutive connection attempts persisted in ObscuredPrefs. Start reads it to decide whether
    /// to retry the automatic Facebook login.
    /// </summary>
    private int tentativasConexao;
    public Calmezo.API CalmezoAPI;
    public Presente presente;
    public Image _semFoto;
    public Image _imgProgressoNivel;
    public Text _txtNivel;
    public Button botaoLoja;
    private Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

    private void Start()
    {
        // Gives the API helper a reference back to this component before any of its methods are
        // called below.
        CalmezoAPI.jogo = this;
        totalMovimentosComputador = 0;
        Application.runInBackground = false;
        // Caps rendering at 30 frames per second and keeps the screen awake during play; with
        // runInBackground off, focus changes reach processarFocus.
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        audioSource = GetComponent<AudioSource>();
        // Picks the localization language from the device language and shows its code in _idioma.
        LocalizationManager.CurrentLanguageCode = LocalizationManager.GetLanguageCode(LocalizationManager.GetCurrentDeviceLanguage());
        _idioma.text = LocalizationManager.CurrentLanguageCode;
        tabuleiroMontado = false;
        _telaAguarde.SetActive(true);
        _telaMenu.SetActive(false);
        _telaJogo.SetActive(false);
        _telaPerfil.SetActive(false);
        _telaAguardeAdversario.SetActive(false);
        _janelaErroDeConexao.SetActive(false);
        _janelaGameOver.SetActive(false);
        totalJogadores = 2;
        tickAtual = 0;
        meuToken = CalmezoAPI.getToken();
        // Example of the retry rule: a launch that reads 0 writes 1 in conectarServidor. If that
        // attempt never connects, the next launch reads 1 (not above 1), logs in again and writes
        // 2. The launch after that reads 2 and opens the menu instead.
        tentativasConexao = ObscuredPrefs.GetInt("tentativasConexao", 0);
        jogando = false;
        logado = false;
        jogandoComBot = false;

        // INICIA FIREBASE
        dependencyStatus = FirebaseApp.CheckDependencies();
        // Firebase Messaging is initialised right away only when dependencies are already
        // available; otherwise the fix runs asynchronously and initialisation happens in its
        // continuation, or an error is logged.
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            FirebaseApp.FixDependenciesAsync().ContinueWith(
            task =>
            {
                dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        else
        {
            InitializeFirebase();
        }

        // VERIFICA SE JÁ ESTA LOGADO
        Log.d("tentativasConexao=" + tentativasConexao);
        // An initialised Facebook SDK with a logged-in user skips the menu and connects, dropping
        // any stored account token first so OnConnection takes the Facebook branch.
        if (FB.IsInitialized)
        {
            if (!FB.IsLoggedIn || tentativasConexao > 1)
            {
                carregarTelaMenu();
            }
            else
            {
                CalmezoAPI.limparToken();
                logarViaFacebook = true;
                conectarServidor();
            }
        }
        else
        {
            // With the SDK not yet initialised, SetInitFacebook makes the same menu-or-connect
            // choice once initialisation completes.
            FB.Init(SetInitFacebook, OnHideUnity, null);
        }
    }

    public void convidarAmigo()
    {
        // Sharing failures are ignored; the method has no effect apart from the Facebook share
        // dialog.
        try
        {
            string release = "https://play.google.com/store/apps/details?id=com.calmezo.damasbrasil&referrer=utm_source%3DCompartilhamentoNoJogo";
            FB.ShareLink(new Uri(release));
        }
        catch (Exception)
        {
        }
    }

    private void Update()
    {
        // Escape quits from the menu or profile screens and opens the in-game menu during a game;
        // on any other screen it does nothing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (configuracoes.tela == "menu" || configuracoes.tela == "perfil")
            {
                Application.Quit();
            }
            else if (configuracoes.tela == "jogo")
            {
                _janelaMenuEmJogo.SetActive(true);
            }
        }
        if (jogando)
        {
            // Elapsed time since reiniciarJogo; for example t = 125.7 gives 2 minutes and 5
            // seconds, shown as "02:05".
            float t = Time.time - startTime;
            string minutes = ((int)t / 60).ToString("00");
            string seconds = ((int)t % 60).ToString("00");
            _tempoJogo.text = minutes + ":" + seconds;
        }
    }


    void OnDisable()
    {
        // Stops the turn timer, challenge countdown, computer move and board redraw coroutines
        // along with any photo retries.
        StopAllCoroutines();
    }
    void OnApplicationQuit()
    {
        fechandoOJogo = true;
    }
    void OnDestroy()
    {
        // Removes the handlers added in InitializeFirebase so the static Firebase events stop
        // calling into this destroyed component.
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
    }
    public void restart()
    {
        SceneManager.LoadScene(0);
    }
    void InitializeFirebase()
    {
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        // Two-letter uppercase language prefix used as a topic suffix; for example "pt-BR" gives
        // "PT" and the topic "DamasPT".
        string idioma = LocalizationManager.CurrentLanguageCode.Substring(0, 2).ToUpper();
        try
        {
            // Topic subscription errors are swallowed, so the remote-configuration refresh below
            // still runs.
            FirebaseMessaging.Subscribe("Damas");
            FirebaseMessaging.Subscribe("Damas"+idioma);
        } catch (Exception) {

        }
        CalmezoAPI.atualizarConfiguracoesRemotas();
        Log.d("Firebase Messaging Initialized");
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Log.d("Received Registration push Token: " + token.Token);
        ObscuredPrefs.SetString("id_push", token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Log.d("Received a new push message from: " + e.Message.From);
    }

    public void logarFacebook()
    {
        Log.d("Entrar Facebook");
        // Clears the stored account token so that, after a successful login, OnConnection sends
        // the Facebook access token.
        CalmezoAPI.limparToken();
        _telaAguarde.SetActive(true);
        List<string> permissions = new List<string>();
        permissions.Add("public_profile");
        permissions.Add("email");
        permissions.Add("user_friends");
        // Requests profile, email and friends read permissions; the outcome arrives in
        // LoginCallback.
        FB.LogInWithReadPermissions (permissions, LoginCallback);
    }

    public void LoginCallback(ILoginResult result)
    {
        // An error or a cancelled login returns to the menu. Success clears the account token and
        // connects through the Facebook branch; the message is only logged.
        logarViaFacebook = false;
        string error;
        if (result.Error != null)
        {
            error = "Error Response:\n" + result.Error;
            carregarTelaMenu();
        }
        else if (!FB.IsLoggedIn)
        {
            error = "Login cancelled by Player";
            carregarTelaMenu();
        }
        else
        {
            error = "Login was successful!";
            CalmezoAPI.limparToken();
            logarViaFacebook = true;
            conectarServidor();
        }
        Log.d(error);
    }


    private void SetInitFacebook()
    {
        Log.d("SetInitFacebook");
        if (!FB.IsLoggedIn)
        {
            Log.d("Nao Logado no FB");
            logarViaFacebook = false;
            carregarTelaMenu();
        }
        else
        {
            logarViaFacebook = true;
            FB.ActivateApp();
            conectarServidor();
        }
    }

    public void loginCalmezo(string token)
    {
        // Account-token login: the token is used on connect and logarViaFacebook is cleared, so
        // OnConnection follows the Facebook branch only when the stored token is empty.
        meuToken = token;
        playSom(_somSucesso);
        logarViaFacebook = false;
        conectarServidor();
    }

    public void carregarTelaPerfil()
    {
        // The profile screen needs a completed server login; without one the menu is shown
        // instead.
        if (!logado)
        {
            carregarTelaMenu();
            return;
        }
        // Stopping all coroutines here cancels any running turn timer or computer move when
        // leaving a match for the profile.
        StopAllCoroutines();
        roletaGratis.verificarGiroGratis();
        controleAvatar.gameObject.SetActive(false);
        controleAvatar.foundPlayer = false;
        controleAvatar._nomeOponente.text = "";
        configuracoes.tela = "perfil";
        _telaAguardeAdversario.SetActive(false);
        _janelaDesafio.SetActive(false);
        _telaMenu.SetActive(false);
        _telaJogo.SetActive(false);
        _telaAguarde.SetActive(false);
        _telaPerfil.SetActive(true);
        try
        {
            // Asks the server for the current balance, which OnSaldo writes into _saldo; the emit
            // fails silently while no socket exists.
            socket.Emit("saldo");
        }
        catch (Exception) { }
    }
    public void carregarTelaMenu()
    {
        StopAllCoroutines();
        configuracoes.tela = "menu";
        // Reaching the menu resets the persisted attempt counter, so the next launch tries the
        // automatic Facebook login again.
        ObscuredPrefs.SetInt("tentativasConexao", 0);
        _telaMenu.SetActive(true);
        _telaJogo.SetActive(false);
        _telaAguarde.SetActive(false);
        _telaPerfil.SetActive(false);
    }
    public void carregarTelaJogo()
    {
        StopAllCoroutines();
        configuracoes.tela = "jogo";
        _telaMenu.SetActive(false);
        _telaJogo.SetActive(true);
        _telaAguarde.SetActive(false);
        _telaPerfil.SetActive(false);
        // The in-game menu and game-over windows are hidden so that a new match starts without
        // leftovers from the previous one.
        _janelaMenuEmJogo.SetActive(false);
        _janelaGameOver.SetActive(false);
        Log.d("Carregar tela jogo");
    }


    private void OnApplicationFocus(bool focus)
    {
        processarFocus(focus);
    }

    private void processarFocus(bool focus)
    {
        // Focus changes matter only during an online match on the game or waiting screens;
        // anywhere else the waiting overlay is simply hidden.
        if (jogandoOnline && configuracoes.tela != "menu" && configuracoes.tela != "login" && configuracoes.tela != "perfil")
        {
            if (!focus)
            {
                if (socket != null)
                {
                    // On losing focus the server is sent "st", every coroutine (including the turn
                    // timer) is stopped and the waiting overlay stays up until the match is
                    // restored.
                    socket.Emit("st");
                }
                Log.d("Saida Temporaria");
                StopAllCoroutines();
                _telaAguarde.SetActive(true);

            }
            else
            {
                Log.d("Posso voltar?");
                fechandoOJogo = false;
                // Regaining focus after an advertisement only clears the flag and does not
                // announce a return; otherwise "vt" is emitted, and the "volte" event that follows
                // is handled by OnVolte.
                if (configuracoes.publicidade_aberta)
                {
                    configuracoes.publicidade_aberta = false;
                    return;
                }
                _telaAguarde.SetActive(true);
                if (socket != null)
                {
                    socket.Emit("vt");
                }
            }
        }
        else
        {
            _telaAguarde.SetActive(false);
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        Log.d("OnHideUnity");
    }

    private void PictureCallback(Texture2D texture, Image image, string url)
    {
        // A null texture starts another download of the same URL; the shown code sets no limit on
        // these retries.
        if (texture == null)
        {
            // Let's just try again.
            StartCoroutine(LoadPictureEnumerator(url, image));
            return;
        }
        image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    IEnumerator LoadPictureEnumerator(string url, Image image)
    {
        // Uses the WWW cache with version 1, so a URL already cached is served from disk.
        WWW www = WWW.LoadFromCacheOrDownload(url, 1);
        yield return www;
        PictureCallback(www.texture, image, url);
    }

    public void recarregarFotoPrincipal()
    {
        carregarFotoUsuario(meuCodigoUsuario, _fotoPerfil);
    }

    /// <summary>
    /// A 36-character id is treated as an account code and loads a CDN image; any other id is
    /// treated as a Facebook user id and loads its 128x128 Graph picture.
    /// </summary>
    private void carregarFotoUsuario(string id, Image image)
    {
        Log.d("Foto usuario id: " + id);
        string url = "https://graph.facebook.com/" + id + "/picture?width=128&height=128";
        if (id.Length == 36)
        {
            // e um codigo do calmezo
            url = configuracoes.url_cdn + "/zaltevel-" + id + ".jpg";
        }
        carregarFotoUrl(url, image);
    }

    private void carregarFotoUsuario(string id, Image image, string urlFoto)
    {
        // A photo URL longer than five characters wins; shorter values fall back to the id-based
        // lookup of the other overload.
        if (urlFoto.Length > 5)
        {
            carregarFotoUrl(urlFoto, image);
        }
        else
        {
            Log.d("Foto usuario id: " + id);
            string url = "https://graph.facebook.com/" + id + "/picture?width=128&height=128";
            if (id.Length == 36)
            {
                // e um codigo do calmezo
                url = configuracoes.url_cdn + "/zaltevel-" + id + ".jpg";
            }
            carregarFotoUrl(url, image);
        }
    }

    private void carregarFotoUrl(string url, Image image)
    {
        // Relative names get the CDN prefix, with "zaltevel-" added when it is missing.
        if (!url.StartsWith("http"))
        {
            if (!url.StartsWith("zaltevel-"))
            {
                url = configuracoes.url_cdn + "/zaltevel-" + url;
            }
            else
            {
                url = configuracoes.url_cdn + "/" + url;
            }
        }
        Log.d("Carregando foto: " + url);
        HTTPRequest detailsGetRequest = new HTTPRequest(new Uri(url), (request, response) =>
        {
            // On success the response bytes become a sprite centred on its pivot, and exceptions
            // while building it are swallowed. A failed request shows the placeholder photo and
            // logs the exception.
            if (request.State != HTTPRequestStates.Error)
                try
                {
                    if (response == null || image == null)
                    {
                        image.sprite = _semFoto.sprite;
                        return;
                    }
                    Texture2D texture = response.DataAsTexture2D;
                    image.sprite = Sprite.Create(
                        texture, new Rect(0, 0, texture.width, texture.height),
                        new Vector2(0.5f, 0.5f)
                        );
                }
                catch (Exception) { }
            else
            {
                image.sprite = _semFoto.sprite;
                Log.d("Erro ao carregar imagem: ");
                if (request.Exception != null)
                    Log.d(request.Exception.Message + "\n" + request.Exception.StackTrace);
            }
        });
        // Caching is disabled so a changed profile photo at the same URL is fetched again.
        detailsGetRequest.DisableCache = true;
        detailsGetRequest.Send();
    }

    public void recarregarJogo()
    {
        StopAllCoroutines();
        SceneManager.LoadScene(0);
    }

    private void conectarServidor()
    {
        _telaAguarde.SetActive(true);
        // Writes the attempt count read in Start plus one; the field itself is not updated, so
        // repeated calls in one session write the same value.
        ObscuredPrefs.SetInt("tentativasConexao", tentativasConexao + 1);
        Log.d("@@@@@@@@@@@@@@@@ Conectar no servidor!");


        SocketOptions socketOptions = new SocketOptions();
        // Automatic connect and reconnection are off: Open is called explicitly after every
        // handler is registered, and reconnecting is handled by OnDisconnect and OnErroSocket.
        socketOptions.AutoConnect = false;
        socketOptions.Reconnection = false;
        // A 20-second timeout; the error raised when it expires makes OnErroSocket call this
        // method again.
        socketOptions.Timeout = TimeSpan.FromMilliseconds(20000);
        socketOptions.ConnectWith = BestHTTP.SocketIO.Transports.TransportTypes.WebSocket;
        // The server endpoint can be overridden through the "servidor" preference; otherwise the
        // built-in default is used.
        string endpoint = ObscuredPrefs.GetString("servidor", "http://game.calmezo.example:3003/socket.io/");
        manager = new SocketManager(new Uri(endpoint), socketOptions);
        manager.Socket.On(SocketIOEventTypes.Connect, OnConnection);
        manager.Socket.On(SocketIOEventTypes.Disconnect, OnDisconnect);
        manager.Socket.On(SocketIOEventTypes.Error, OnErroSocket);
        // Server events: login result, waiting for players, match start, opponent move, turn
        // change, match end and match restore.
        manager.Socket.On("logado", OnLogado);
        manager.Socket.On("aj", OnAguardarJogadores);
        manager.Socket.On("comecar", OnComecar);
        manager.Socket.On("m", OnMovimento);
        manager.Socket.On("mv", OnMudarVez);
        manager.Socket.On("fim", OnFim);
        manager.Socket.On("volte", OnVolte);
        
        // Challenge events: response, countdown, challenge window, cancellation and availability
        // result; then balance, insufficient balance, server alerts and API errors.
        manager.Socket.On("respdes", OnRespostaDesafio);
        manager.Socket.On("td", OnTempoDesafio);
        manager.Socket.On("jdes", OnJanelaDesafio);
        manager.Socket.On("dcan", OnDesafioCancelado);
        manager.Socket.On("rdis", OnRdis);
        manager.Socket.On("saldo", OnSaldo);
        manager.Socket.On("semsaldo", onSemSaldo);
        manager.Socket.On("alerta", OnAlerta);
        manager.Socket.On("erroApi", OnErroApi);
        manager.Open();
    }

    private void OnConnection(Socket s, Packet packet, params object[] args)
    {
        Log.d("Conectado no servidor! ");
        // A successful connection resets the persisted attempt counter.
        ObscuredPrefs.SetInt("tentativasConexao", 0);
        string id_push = ObscuredPrefs.GetString("id_push", "");
        socket = s;
        // Facebook branch: taken when requested or when no account token is stored. A token longer
        // than 35 characters is sent as is; otherwise the current Facebook access token is sent
        // and remembered in meuToken.
        if (logarViaFacebook || CalmezoAPI.getToken()=="")
        {
            Log.d("Tentar logar via facebook");
            try
            {
                FirebaseAnalytics.LogEvent("LoginFacebook");
                if (meuToken.Length > 35)
                {
                    Log.d("Login meuToken");
                    s.Emit("login", meuToken, id_push, versao, codigoVersao);
                }
                else
                {
                    Log.d("Login via facebook... ");
                    s.Emit("login", AccessToken.CurrentAccessToken.TokenString, id_push, versao, codigoVersao);
                    meuToken = AccessToken.CurrentAccessToken.TokenString;
                }
            }
            catch (Exception e)
            {
                Log.d(e.StackTrace);
            }
        }
        else
        {
            FirebaseAnalytics.LogEvent("LoginCalmezo");
            // Account branch: sends the stored user code and token. The photo prompt opens once
            // per key built from "foto" and meuCodigoUsuario.
            s.Emit("loginToken", CalmezoAPI.getCodigoUsuario(), CalmezoAPI.getToken(), id_push, versao, codigoVersao);
            meuToken = CalmezoAPI.getToken();
            if (ObscuredPrefs.GetString("foto" + meuCodigoUsuario) != "sim")
            {
                CalmezoAPI.abrirJanelaAlterarFoto();
                ObscuredPrefs.SetString("foto" + meuCodigoUsuario, "sim");
            }
        }
        // Ping statistics restart with each connection.
        contadorPing = 0;
        somaPing = 0;
        maiorPing = 0;
        menorPing = 0;
    }

    private void atualizarNivel()
    {
        Debug.Log("meusPontosRank " + meusPontosRank);
        // Level is points / 200 rounded down, shown plus one, and the bar holds the fraction past
        // the last level. Example: 450 points gives 2.25, nivel 2, porcentagem 0.25 after the sign
        // flip, so "LV 3" with a quarter-filled bar.
        decimal pontos = meusPontosRank;
        decimal nivel = Math.Floor(pontos / 200);
        decimal porcentagem = nivel - pontos / 200;
        if (porcentagem < 0)
        {
            porcentagem *= -1;
        }
        Log.d(nivel + " nivel -  " + pontos + " Pontos - Porcentagem :" + porcentagem + " E isso:" + pontos / 200);
        nivel += 1;
        _txtNivel.text = "LV " + nivel;
        _imgProgressoNivel.fillAmount = (float)porcentagem;
    }

    private void OnLogado(Socket socket, Packet packet, params object[] args)
    {
        Debug.Log("Logado ");
        logado = true;
        // Login payload order: 0 Facebook id, 1 name, 2 user code, 3 stay-on-screen flag, 4
        // balance, 5 rank points, 6 photo URL. int.Parse on 3 and 5 throws on non-numeric values.
        meuFacebook = "" + args[0];
        meuNome = "" + args[1];
        meuCodigoUsuario = "" + args[2];
        string fotoPerfil = "" + args[6];
        // Without a photo URL both the profile and seat-0 images are looked up by user code; with
        // one, the URL is loaded directly.
        if (fotoPerfil.Length == 0)
        {
            carregarFotoUsuario(meuCodigoUsuario, _fotoPerfil);
            carregarFotoUsuario(meuCodigoUsuario, jogo_foto_0);
        }
        else
        {
            carregarFotoUrl(fotoPerfil, _fotoPerfil);
            carregarFotoUrl(fotoPerfil, jogo_foto_0);
        }
        jogo_nome_0.text = meuNome;
        _saldo.text = "" + args[4];
        meusPontosRank = int.Parse("" + args[5]);
        atualizarNivel();
        ObscuredPrefs.SetString("codigoUsuario", meuCodigoUsuario);

        _nomePerfil.text = meuNome;

        string nomeEventoGA = "LoginFacebook";

        var parameters = new Dictionary<string, object>();
        parameters.Add("facebook", meuFacebook);
        parameters.Add("usuario", meuNome);

        Analytics.CustomEvent(nomeEventoGA, parameters);
        
        // A flag of 1 leaves the current screen as it is; any other value opens the profile
        // screen.
        if (int.Parse("" + args[3]) == 1)
        {
        }
        else
        {
            try
            {
                carregarTelaPerfil();
            }
            catch (Exception e)
            {
                Log.d("" + e.StackTrace);
            }
        }
        try
        {
            presente.verificarPresente();
        } catch (Exception)
        {
        }
    }

    private void OnDisconnect(Socket s, Packet packet, params object[] args)
    {
        Log.d("Disconnect!");
        // Quitting the app sets fechandoOJogo, so the disconnect caused by quitting is ignored.
        if (fechandoOJogo)
        {
            return;
        }
        _telaAguarde.SetActive(false);

        // On the menu or profile screen a dropped connection is retried silently. During a match
        // the error window is shown and the manager closed, leaving recovery to the player.
        if (configuracoes.tela == "menu" || configuracoes.tela == "perfil")
        {
            _janelaErroDeConexao.SetActive(false);
            conectarServidor();
        }
        else
        {

            _janelaErroDeConexao.SetActive(true);
            try
            {
                manager.Close();
            }
            catch (Exception)
            {
                Log.d("Erro ao fechar conexões!");
            }
        }
    }


    private void OnAlerta(Socket s, Packet packet, params object[] args)
    {
        try
        {
            // Alert payload order: 0 type, 1 OK label, 2 cancel label, 3 title, 4 text, 5 link, 6
            // image URL, 7 forced-reset flag. Any parse or index error drops the alert without
            // showing it.
            int tipoAlerta = int.Parse("" + args[0]);
            _botaoOkAlerta.text = "" + args[1];
            _botaoCancelarAlerta.text = "" + args[2];
            _tituloAlerta.text = "" + args[3];
            _textoAlerta.text = "" + args[4];
            linkAlerta = "" + args[5];
            string urlFoto = "" + args[6];
            if (int.Parse("" + args[7]) == 1)
            {
                alertaForcarReset = true;
            }
            else
            {
                alertaForcarReset = false;
            }
            // Type 1 shows a text alert; every other type hides the text and shows the image
            // loaded from args[6].
            if (tipoAlerta == 1)
            {
                _alertaDeTexto.SetActive(true);
                _imagemAlerta.gameObject.SetActive(false);
            }
            else
            {
                _alertaDeTexto.SetActive(false);
                _imagemAlerta.gameObject.SetActive(true);
                carregarFotoUrl(urlFoto, _imagemAlerta);
            }
            _telaAlerta.SetActive(true);
        }
        catch (Exception)
        {
        }
    }

    public void exibirTextoAlerta(string titulo, string texto)
    {
        _tituloAlerta.text = titulo;
        _textoAlerta.text = texto;
        _alertaDeTexto.SetActive(true);
        _imagemAlerta.gameObject.SetActive(false);
        linkAlerta = "";
        alertaForcarReset = false;
        _telaAlerta.SetActive(true);
    }

    public void cancelarDesafio()
    {
        socket.Emit("cancelarDesafio", idDesafio);
        _janelaDesafio.SetActive(false);
    }

    public void responderDesafio(int resposta)
    {
        // Response code 2 also closes the challenge window here; other codes leave it open for the
        // server's reply.
        socket.Emit("respdes", idDesafio, resposta);
        if (resposta == 2)
        {
            _janelaDesafio.SetActive(false);
        }
    }
    public void enviarDesafio(string id, string nome, string aposta)
    {
        Log.d(meuCodigoUsuario + " Enviando desafio: " + id + " Nome: " + nome + " Aposta " + aposta);
        totalJogadores = 2;
        _janelaAmigos.SetActive(false);
        _botoesDesafiado.SetActive(false);
        _botoesDesafiante.SetActive(false);
        // Asks the server whether the friend is available ("dis") with a fixed value of 1 and the
        // bet. The reply arrives in OnRdis, which sends the actual challenge.
        socket.Emit("dis", id, nome, 1, aposta);
        _janelaVerificandoDisponibilidade.SetActive(true);
        _mensagemVerificandoDisponiblidade.SetActive(true);
        _mensagemIndisponivel.SetActive(false);
        _mensagemIndisponivelCredito.SetActive(false);

        string nomeEventoGA = "Desafio";

        var parameters = new Dictionary<string, object>();
        parameters.Add("tipoJogo", tipoJogo);
        parameters.Add("aposta", aposta);

        Analytics.CustomEvent(nomeEventoGA, parameters);

    }

    private IEnumerator countDownDesafio()
    {
        int contarSegundos = segundosDesafio;
        // The loop runs segundosDesafio times and shows values from segundosDesafio-1 down to 0.
        for (int i = segundosDesafio; i > 0; i--)
        {
            contarSegundos--;
            _tempoResponderDesafio.text = "" + contarSegundos;
            yield return new WaitForSeconds(1);
        }
    }

    private void OnTempoDesafio(Socket s, Packet packet, params object[] args)
    {
        Debug.Log("@@@@@@@@@@@@@@ Tempo Desafio @@@@@@@@@@@@@@@@");
        segundosDesafio = int.Parse("" + args[0]);
        // Restarting by name keeps a single countdown running when the server sends a new time.
        StopCoroutine("countDownDesafio");
        StartCoroutine("countDownDesafio");
    }

    private void OnRespostaDesafio(Socket s, Packet packet, params object[] args)
    {
        Debug.Log("@@@@@@@@@@@@@@ Resposta Desafio @@@@@@@@@@@@@@@@");
        // Payload: 1 player count, 2 match id, 3 answer. Answer 1 stops the countdown and shows
        // "ok"; answer 2 shows the refused controls; other values change nothing but the player
        // count.
        totalJogadores = int.Parse("" + args[1]);
        int idPartidaDesafio = int.Parse("" + args[2]);
        int respostaUsuario = int.Parse("" + args[3]);
        if (respostaUsuario == 1)
        {
            playSom(_somSucesso);
            StopCoroutine("countDownDesafio");
            _botoesDesafioRecusado.SetActive(false);
            _tempoResponderDesafio.text = "ok";
        }
        else if (respostaUsuario == 2)
        {
            playSom(_somErro);
            StopCoroutine("countDownDesafio");

            _botoesDesafioRecusado.SetActive(true);
            _botoesDesafiado.SetActive(false);
            _botoesDesafiante.SetActive(false);
        }
    }
    void onSemSaldo(Socket s, Packet packet, params object[] args)
    {
        _telaAguarde.SetActive(false);
        playSom(_somErro);
        loja.abrirLoja();
        Log.d("Sem saldo: atual: " + args[0] + "| aposta: " + args[1]);
    }
    private void OnSaldo(Socket s, Packet packet, params object[] args)
    {
        Log.d("Confirmar saldo: " + args[0]);
        _saldo.text = "" + args[0];
    }

    private void OnRdis(Socket s, Packet packet, params object[] args)
    {
        int resultado = int.Parse("" + args[0]);
        _mensagemIndisponivelCredito.SetActive(false);
        _mensagemIndisponivel.SetActive(false);
        _mensagemVerificandoDisponiblidade.SetActive(false);
        // A result of 0 means unavailable, and args[4] equal to "saldo" selects the
        // insufficient-credit message. Any other result sends the challenge with the rule id,
        // player count, args[5], args[1], args[2] and two localized texts.
        if (resultado == 0)
        {
            Log.d("Amigo não disponível! Palavra do servidor.");
            playSom(_somErro);
            if (("" + args[4]) == "saldo")
            {
                _mensagemIndisponivelCredito.SetActive(true);
            }
            else
            {
                _mensagemIndisponivel.SetActive(true);
            }
            return;
        }
        playSom(_somSucesso);
        string desafioMensagem = LocalizationManager.GetTranslation("MensagemDesafio");
        string nomeJogo = LocalizationManager.GetTranslation("nomeJogo");
        socket.Emit("desafio", configuracoes.regraID, totalJogadores, "" + args[5], "" + args[1], "" + args[2], nomeJogo, desafioMensagem);
    }

    private void OnJanelaDesafio(Socket s, Packet packet, params object[] args)
    {
        Debug.Log("@@@@@@@@@@@@@@ Socket Janela Desafio @@@@@@@@@@@@@@@@");
        _janelaVerificandoDisponibilidade.SetActive(false);
        _botoesDesafioRecusado.SetActive(false);

        // Payload: 0 challenge id, 1 seconds to answer, 2 rule type (also the index into
        // configuracoes._bandeiras), 3 player count, 4 bet, 5 and 6 challenger and challenged as
        // dictionaries.
        idDesafio = "" + args[0];
        segundosDesafio = int.Parse("" + args[1]);
        tipoJogo = int.Parse("" + args[2]);
        _iconeRegraDesafio.sprite = configuracoes._bandeiras[tipoJogo].sprite;
        totalJogadores = int.Parse("" + args[3]);
        int aposta = int.Parse("" + args[4]);
        _apostaDesafio.text = "" + aposta;
        StopCoroutine("countDownDesafio");
        StartCoroutine("countDownDesafio");
        _desafioAceito.SetActive(false);
        _botoesDesafiado.SetActive(false);
        _botoesDesafiante.SetActive(false);
        Dictionary<string, object> _osDesafiante = args[5] as Dictionary<string, object>;
        Dictionary<string, object> _osDesafiado = args[6] as Dictionary<string, object>;

        // Each dictionary goes through JSON so JsonUtility can fill a Desafiado with nome and
        // idUsuario.
        Desafiado desafiante = JsonUtility.FromJson<Desafiado>(_osDesafiante.toJson());
        Desafiado desafiado = JsonUtility.FromJson<Desafiado>(_osDesafiado.toJson());

        _nomeDesafiante.text = desafiante.nome;
        _nomeDesafiado.text = desafiado.nome;
        carregarFotoUsuario(desafiante.idUsuario, _fotoDesafiante);
        carregarFotoUsuario(desafiado.idUsuario, _fotoDesafiado);
        // The challenger sees the challenger controls (such as cancel) and the challenged player
        // sees the answer controls.
        if (desafiante.idUsuario == meuCodigoUsuario)
        {
            _botoesDesafiado.SetActive(false);
            _botoesDesafiante.SetActive(true);
        }
        else
        {
            _botoesDesafiado.SetActive(true);
            _botoesDesafiante.SetActive(false);
        }
        _janelaDesafio.SetActive(true);
        Debug.Log("@@@@@@@@@@@@@@ Socket 2 Janela Desafio @@@@@@@@@@@@@@@@");
    }
    private void OnDesafioCancelado(Socket s, Packet packet, params object[] args)
    {
        _janelaDesafio.SetActive(false);
        _janelaDesafioCancelado.SetActive(true);
        playSom(_somErro);
    }

    private void OnErroApi(Socket s, Packet packet, params object[] args)
    {
        // A "login" error stops all coroutines and logs out through the API helper. Any other type
        // shows a generic alert whose forced-reset flag is set.
        if ("" + args[0] == "login")
        {
            StopAllCoroutines();
            CalmezoAPI.logout();
        }
        else
        {
            _tituloAlerta.text = "Ocorreu um erro!";
            _textoAlerta.text = "Tipo de erro: " + args[0] + "\nMensagem: " + args[1];
            _alertaDeTexto.SetActive(true);
            _imagemAlerta.gameObject.SetActive(false);
            alertaForcarReset = true;
            _telaAlerta.SetActive(true);
        }
    }

    private IEnumerator RegistrarErro(string descricaoErro)
    {
        string plataforma = Application.platform.ToString();
        // The description is URL-escaped before being put into the query string; only a response
        // without error is logged.
        descricaoErro = WWW.EscapeURL(descricaoErro);
        Log.d("Registrando erro: " + descricaoErro);
        WWW res = new WWW("https://www.calmezo.example/c/registrar_erro.php?e=" + descricaoErro +"&c=YOUR_ERROR_REPORT_KEY&p=" + plataforma + "&versao="+versao);
        yield return res;
        if (res.error == null)
        {
            Log.d("Erro registrado no servidor: " + res.text);
        }
    }

    private void OnErroSocket(Socket socket, Packet packet, params object[] args)
    {
        Error error = args[0] as Error;
        // Only an exact "Connection timed out!" message triggers a new connection; other errors
        // show the connection-error window and disconnect.
        if (error.Message == "Connection timed out!")
        {
            Log.d("Timout tentando conectar novamente!");
            conectarServidor();
            return;
        }
        try
        {
            _janelaErroDeConexao.SetActive(true);
            socket.Disconnect();
        }
        catch (Exception)
        {
        }
    }

    private void OnAguardarJogadores(Socket s, Packet packet, params object[] args)
    {
        Log.d("Aguardar Jogadores...");
        _telaAguarde.SetActive(false);
        controleAvatar.gameObject.SetActive(true);
        controleAvatar.reset();
        controleAvatar._meuNome.text = _nomePerfil.text;
        controleAvatar._minhaFoto.sprite = _fotoPerfil.sprite;
        controleAvatar.foundPlayer = false;
        controleAvatar._fotoOponente.sprite = _semFoto.sprite;
        // args[0] holds two player dictionaries. The opponent is entry 1 unless entry 1 is this
        // user, in which case it is entry 0.
        List<object> listaObjectJogadores = args[0] as List<object>;
        Dictionary<string, object> _jogador = listaObjectJogadores[1] as Dictionary<string, object>;
        Jogador jogador = JsonUtility.FromJson<Jogador>(_jogador.toJson());
        if (jogador.id == meuCodigoUsuario)
        {
            _jogador = listaObjectJogadores[0] as Dictionary<string, object>;
            jogador = JsonUtility.FromJson<Jogador>(_jogador.toJson());
        }
        // A seat number of 0 or more means the opponent is already known: the cancel button is
        // hidden and their name and photo (URL first, then Facebook id) are shown.
        if (jogador.numero >= 0)
        {
            _botaoCancelarAguardando.SetActive(false);
            controleAvatar.foundPlayer = true;
            controleAvatar._nomeOponente.text = jogador.nome;
            if (jogador.foto.Length > 0)
            {
                carregarFotoUrl(jogador.foto, controleAvatar._fotoOponente);
            }
            else if (jogador.facebook.Length > 0)
            {
                carregarFotoUsuario(jogador.facebook, controleAvatar._fotoOponente);
            }
        }
        // The in-game panels follow list order, so entry 0 goes to the left panel and entry 1 to
        // the right, whichever seat this client holds.
        _jogador = listaObjectJogadores[0] as Dictionary<string, object>;
        jogador = JsonUtility.FromJson<Jogador>(_jogador.toJson());
        jogo_foto_0.sprite = _semFoto.sprite;
        jogo_foto_1.sprite = _semFoto.sprite;
        jogo_nome_0.text = jogador.nome;
        jogo_pecas_0.text = "0";
        jogo_movimentos_0.text = "0";
        if (jogador.foto.Length > 0)
        {
            carregarFotoUrl(jogador.foto, jogo_foto_0);
        }
        else if (jogador.facebook.Length > 0)
        {
            carregarFotoUsuario(jogador.facebook, jogo_foto_0);
        }
        _jogador = listaObjectJogadores[1] as Dictionary<string, object>;
        jogador = JsonUtility.FromJson<Jogador>(_jogador.toJson());
        jogo_nome_1.text = jogador.nome;
        jogo_pecas_1.text = "0";
        jogo_movimentos_1.text = "0";
        if (jogador.foto.Length > 0)
        {
            carregarFotoUrl(jogador.foto, jogo_foto_1);
        }
        else if (jogador.facebook.Length > 0)
        {
            carregarFotoUsuario(jogador.facebook, jogo_foto_1);
        }
        // A challenge started from the challenge window shows "accepted" there; otherwise the
        // waiting-for-opponent screen opens.
        if (_janelaDesafio.activeSelf)
        {
            _botoesDesafiado.SetActive(false);
            _botoesDesafiante.SetActive(false);
            _botoesDesafioRecusado.SetActive(false);
            _desafioAceito.SetActive(true);
        }
        else
        {
            _telaAguardeAdversario.SetActive(true);
        }
    }

    private void OnComecar(Socket s, Packet packet, params object[] args)
    {
        StopCoroutine("countDownDesafio");
        jogandoComBot = false;
        // Start payload: 0 players, 1 rule type, 2 match id, 3 starter flag, 4 bot flag. The tick
        // sequence restarts at 1, so the first accepted server event must carry tick 2.
        tickAtual = 1;
        listaObjectJogadoresPartida = args[0] as List<object>;
        tipoJogo = int.Parse("" + args[1]);
        idPartida = "" + args[2];
        definirTipoJogo(tipoJogo);
        int idJogador = int.Parse("" + args[4]);
        if (idJogador == 1)
        {
            jogandoComBot = true;
        }
        int comecouOClient = int.Parse("" + args[3]);
        // A starter flag of 1 gives the first turn to PLAYER_2; any other value gives it to
        // PLAYER_1. The turn indicator shows that side's piece sprite.
        if (comecouOClient == 1)
        {
            turn = Dama.Board.Turn.PLAYER_2;
            jogo_turno.sprite = casa.GetComponent<Casa>().p2.GetComponent<Image>().sprite;
        }
        else
        {
            turn = Dama.Board.Turn.PLAYER_1;
            jogo_turno.sprite = casa.GetComponent<Casa>().p1.GetComponent<Image>().sprite;
        }
        Log.d("*********************************** OnComecar - Vez atual = "+comecouOClient + " Turn: " + turn);
        configurarTabuleiroPartidaOnline();
        try
        {
            StopCoroutine(coroutineJogada);
        } catch (Exception)
        {
            
        }
        coroutineJogada = StartCoroutine(countDownJogada(configuracoes.tempoJogada));
    }
    private IEnumerator executarMudarVez(object[] args)
    {
        Debug.Log("Tentei mudar a vez");
        // Polls every half second while a move is still being processed, so a turn change cannot
        // arrive before the move it follows.
        while (isMoving)
        {
            Debug.Log("Preciso esperar pra mudar a vez");
            yield return new WaitForSeconds(0.5f);
        }
        int vezAtual = int.Parse("" + args[0]);
        int tick = int.Parse("" + args[1]);
        Debug.Log("Mudei a vez para : " + vezAtual);
        // Only the next tick is accepted. Example: with tickAtual 6, an event with tick 7 is
        // applied and tickAtual becomes 7, while tick 9 is logged as out of sync and dropped.
        if (tickAtual + 1 == tick)
        {
            tickAtual = tick;
            if (vezAtual == 1)
            {
                turn = Dama.Board.Turn.PLAYER_2;
                jogo_turno.sprite = casa.GetComponent<Casa>().p2.GetComponent<Image>().sprite;
            }
            else
            {
                turn = Dama.Board.Turn.PLAYER_1;
                jogo_turno.sprite = casa.GetComponent<Casa>().p1.GetComponent<Image>().sprite;
            }
            movimentosLegais = board.getLegalMoves(turn);
            casaSelecionada = null;
            board.currentMove = null;
            // With no legal moves the pieces are counted and "vit" is sent: the value is 1 unless
            // player 2 has more pieces. Example: p1 3 and p2 5 send 2, while a 4-4 tie sends 1.
            if (movimentosLegais == null)
            {
                int p1 = board.getTotalPiece(PieceType.PLAYER_1_KING) + board.getTotalPiece(PieceType.PLAYER_1_NORMAL);
                int p2 = board.getTotalPiece(PieceType.PLAYER_2_KING) + board.getTotalPiece(PieceType.PLAYER_2_NORMAL);
                int perdedor = 1;
                if (p2 > p1)
                {
                    perdedor = 2;
                }
                socket.Emit("vit", perdedor, tickAtual);
            }
            else
            {
                // In a bot match this client plays PLAYER_2 itself, so the computer move starts on
                // that side's turn.
                if (jogandoComBot && turn == Dama.Board.Turn.PLAYER_2)
                {
                    StopCoroutine("movimentoComputador");
                    StartCoroutine("movimentoComputador");
                }
                try
                {
                    StopCoroutine(coroutineJogada);
                }
                catch (Exception)
                {

                }
                coroutineJogada = StartCoroutine(countDownJogada(configuracoes.tempoJogada));
            }
        }
        else
        {
            Debug.Log("!!!!!!!!!!!!!!!! JOGO FORA DE SINCRONISMO (tickAtual=" + tickAtual + " | tick=" + tick + ") !!!!!!!!!!!!!!!!!!!!");
        }
    }

    private void OnMudarVez(Socket s, Packet packet, params object[] args)
    {
        Debug.Log("OnMudarVez");
        StartCoroutine(executarMudarVez(args));

    }

    private void OnMovimento(Socket s, Packet packet, params object[] args)
    {
        // Move payload: 0 mover seat, 1 "r1,c1,r2,c2" text, 2 tick. Moves from this seat, and
        // every move in a bot match, are ignored because they were already applied locally.
        int idjogador = int.Parse("" + args[0]);
        string dados = "" + args[1];
        int tick = int.Parse("" + args[2]);
        if (tickAtual + 1 == tick)
        {
            Debug.Log("OnMovimento Online : " + dados);
            if (idjogador != meuNumero && !jogandoComBot)
            {
                tickAtual = tick;
                Debug.Log("Movimento online do adversario");
                string[] _dados = dados.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                int r1 = int.Parse(_dados[0]);
                int c1 = int.Parse(_dados[1]);
                int r2 = int.Parse(_dados[2]);
                int c2 = int.Parse(_dados[3]);
                // Selecting the origin square locally mirrors what a tap would do, so
                // realizarMovimento can animate from casaSelecionada.
                setSelectedPiece(r1, c1);
                // In the middle of a capture chain the next capture is checked against the
                // continuations from the landing square, as isHadAnotherJump does for own chains.
                movimentosLegais = board.currentMove != null && board.currentMove.isJump ? board.getLegalJumpsFrom(turn, board.currentMove) : board.getLegalMoves(turn);
                board.selectPiece(r1, c1);
                realizarMovimento(r2, c2, false, idjogador);
            }
        }
        else
        {
            Debug.Log("!!!!!!!!!!!!!!!! JOGO FORA DE SINCRONISMO MOVIMENTO (tickAtual=" + tickAtual + " | tick=" + tick + ") !!!!!!!!!!!!!!!!!!!!");
        }
    }

    private void OnFim(Socket s, Packet packet, params object[] args)
    {
        jogando = false;
        Log.d("@@@@@@@@@@@@@@@@ ON FIM @@@@@@@@@@@@@@@@@");
        StopAllCoroutines();
        int vencedor = int.Parse("" + args[0]);
        int ganhos = int.Parse("" + args[1]);
        // The shown bet is the payload value doubled; for example 50 displays 100. Only a win adds
        // the earned points to the rank and redraws the level.
        int valorAposta = int.Parse("" + args[2]) * 2;
        _pontosGanhos.text = "" + ganhos;
        _valorAposta.text = "" + valorAposta;
        _tempoTotalJogo.text = _tempoJogo.text;
        if (vencedor == meuNumero)
        {
            _textoVitoria.SetActive(true);
            _textoDerrota.SetActive(false);
            _dadosPartidaOnline.SetActive(true);
            meusPontosRank += ganhos;
            atualizarNivel();
        }
        else
        {
            _textoDerrota.SetActive(true);
            _textoVitoria.SetActive(false);
            _dadosPartidaOnline.SetActive(false);
        }
        _janelaGameOver.SetActive(true);
        CalmezoAPI.intersticial_show();

    }

    private void OnVolte(Socket s, Packet packet, params object[] args)
    {
        // Restore payload: 0 screen, 1 stored ticks, 2 remaining turn seconds plus one, 3 seat, 4
        // rule type, 5 players, 6 bot flag. Any screen other than "jogo" opens the profile.
        string tela = "" + args[0];
        Log.d("@@@@@@@@@@@@@@@@ ON VOLTE "+tela+" @@@@@@@@@@@@@@@@@");
        _telaAguarde.SetActive(false);
        if (tela == "jogo")
        {
            try
            {
                StopAllCoroutines();
                _janelaGameOver.SetActive(false);
                total_movimentos = new int[2];
                total_pecas = new int[2];
                total_movimentos[0] = 0;
                total_movimentos[1] = 0;
                total_pecas[0] = 0;
                total_pecas[1] = 0;
                jogando = true;
                meuNumero = int.Parse("" + args[3]);
                definirTipoJogo(int.Parse("" + args[4]));
                Settings.gameType = Settings.GameType.ONLINE;
                jogandoOnline = true;
                if (meuNumero == 0)
                {
                    meuTurno = Dama.Board.Turn.PLAYER_1;
                }
                else
                {
                    meuTurno = Dama.Board.Turn.PLAYER_2;
                }
                List<object> listaObjectJogadores = args[5] as List<object>;
                Dictionary<string, object> _jogador = listaObjectJogadores[0] as Dictionary<string, object>;
                Jogador jogador = JsonUtility.FromJson<Jogador>(_jogador.toJson());
                jogo_nome_0.text = jogador.nome;
                if (jogador.foto.Length > 0)
                {
                    carregarFotoUrl(jogador.foto, jogo_foto_0);
                }
                else if (jogador.facebook.Length > 0)
                {
                    carregarFotoUsuario(jogador.facebook, jogo_foto_0);
                }
                _jogador = listaObjectJogadores[1] as Dictionary<string, object>;
                jogador = JsonUtility.FromJson<Jogador>(_jogador.toJson());
                jogo_nome_1.text = jogador.nome;
                if (jogador.foto.Length > 0)
                {
                    carregarFotoUrl(jogador.foto, jogo_foto_1);
                }
                else if (jogador.facebook.Length > 0)
                {
                    carregarFotoUsuario(jogador.facebook, jogo_foto_1);
                }
                int idJogador = int.Parse("" + args[6]);
                if (idJogador == 1)
                {
                    jogandoComBot = true;
                }
                carregarTelaJogo();
                if (!tabuleiroMontado)
                {
                    montarTabuleiro();
                }
                List<object> _pacoteTick = args[1] as List<object>;
                // Replays every stored tick above tickAtual in order: "mv" flips the side to move,
                // and "mov" applies the "r1,c1,r2,c2" move to the board model and counts it for
                // seat j when j is 0 or higher.
                for (int i = 0; i < _pacoteTick.Count; i++)
                {
                    Tick tick = JsonUtility.FromJson<Tick>("" + _pacoteTick[i]);
                    Log.d("Tick " + tick.id + " = " + tick.t + " | tickAtual=" + tickAtual);
                    if (tick.id > tickAtual)
                    {
                        if (tick.t == "mv")
                        {
                            if (turn == Dama.Board.Turn.PLAYER_1)
                            {
                                turn = Dama.Board.Turn.PLAYER_2;
                                jogo_turno.sprite = casa.GetComponent<Casa>().p2.GetComponent<Image>().sprite;
                            }
                            else
                            {
                                turn = Dama.Board.Turn.PLAYER_1;
                                jogo_turno.sprite = casa.GetComponent<Casa>().p1.GetComponent<Image>().sprite;
                            }
                            movimentosLegais = board.getLegalMoves(turn);
                        }
                        else if (tick.t == "mov")
                        {
                            if (tick.j >= 0)
                            {
                                total_movimentos[tick.j]++;
                            }
                            string[] _dados = tick.m.Split(',');
                            Move move = new Move(int.Parse(_dados[0]), int.Parse(_dados[1]), int.Parse(_dados[2]), int.Parse(_dados[3]));
                            board.makeMove(move, false);
                        }
                        tickAtual = tick.id;
                    }
                }
                Log.d("*** Voltou pra partida com o tickAtual=" + tickAtual);
                // Remaining time is args[2] minus one. A negative result, as when args[2] is 0,
                // restarts the timer with the full configuracoes.tempoJogada.
                int vezAtual = int.Parse("" + args[2]) - 1;
                jogo_movimentos_0.text = "" + total_movimentos[0];
                jogo_movimentos_1.text = "" + total_movimentos[1];
                if (vezAtual < 0)
                {
                    vezAtual = configuracoes.tempoJogada;
                }
                try
                {
                    StopCoroutine(coroutineJogada);
                } catch (Exception)
                {
                    
                }
                coroutineJogada = StartCoroutine(countDownJogada(vezAtual));
                board.currentMove = null;
                movimentosLegais = board.getLegalMoves(turn);
                remontarTabuleiro();
                _tabuleiro.transform.rotation = Quaternion.identity;
                // Seat 1 sees the board rotated -90 degrees and seat 0 sees it rotated +90,
                // matching reiniciarJogo.
                if(meuNumero == 1)
                {
                    _tabuleiro.transform.eulerAngles = new Vector3(0, 0, -90);

                }else
                {
                    _tabuleiro.transform.eulerAngles = new Vector3(0, 0, 90);

                }
                if (jogandoComBot && turn == Dama.Board.Turn.PLAYER_2)
                {
                    StopCoroutine("movimentoComputador");
                    StartCoroutine("movimentoComputador");
                }
            }
            catch (Exception e)
            {
                Log.d("Não conseguiu voltar pro jogo!");
                Log.d(e.Message);
                // If the restore fails, the server is told "fsair" and the profile opens; if even
                // that throws, the scene is reloaded.
                try
                {
                    socket.Emit("fsair");
                    carregarTelaPerfil();
                }
                catch (Exception)
                {
                    Log.d(e.StackTrace);
                    SceneManager.LoadScene(0);
                }
            }
        }
        else
        {
            carregarTelaPerfil();
        }
    }

    void configurarTabuleiroPartidaOnline()
    {
        Settings.gameType = Settings.GameType.ONLINE;
        Log.d("Vamos começar!");
        jogandoOnline = true;
        // Finds this user's seat among the first two players by id; if neither matches, meuNumero
        // keeps its previous value.
        for (int i = 0; i < 2; i++)
        {
            Dictionary<string, object> _jogador = listaObjectJogadoresPartida[i] as Dictionary<string, object>;
            Jogador jogador = JsonUtility.FromJson<Jogador>(_jogador.toJson());
            if (jogador.id == meuCodigoUsuario)
            {
                meuNumero = jogador.numero;
            }
        }

        if (meuNumero == 0)
        {
            meuTurno = Dama.Board.Turn.PLAYER_1;
        }
        else
        {
            meuTurno = Dama.Board.Turn.PLAYER_2;
        }
        carregarTelaJogo();
        _janelaGameOver.SetActive(false);
        board = new Dama.BoardEight();
        reiniciarJogo();
    }

    public void definirTipoJogo(int tipo)
    {
        Log.d("Definir tipo " + tipo);
        // Rule set ids: 1 has no backward moves and no flying kings. 0 and 2 allow backward moves,
        // long moves and greedy capture. 3 has no greedy capture. 4 has no backward moves but does
        // have long moves. The flags only some types set are cleared first.
        Settings.isStraightCheckers = false;
        Settings.isPolishCheckers = false;
        if (tipo == 1)
        {
            Settings.forceJump = true;
            Settings.backwardMove = false;
            Settings.longMove = false;
            Settings.greedyJump = false;
        }
        else if (tipo == 0 || tipo == 2)
        {
            Settings.forceJump = true;
            Settings.backwardMove = true;
            Settings.longMove = true;
            Settings.isStraightCheckers = true;
            Settings.greedyJump = true;
            Settings.isPolishCheckers = true;
            Log.d("________________________Definiu Tipo  Brasileiro!_______________________");
        }
        else if (tipo == 3)
        {
            Settings.forceJump = true;
            Settings.backwardMove = true;
            Settings.longMove = true;
            Settings.greedyJump = false;
        }
        else if (tipo == 4)
        {
            Settings.forceJump = true;
            Settings.backwardMove = false;
            Settings.longMove = true;
            Settings.isStraightCheckers = true;
            Settings.greedyJump = true;
        }

    }

    /// <summary>
    /// Applies the local rule set, then asks the server for a two-player match with the chosen bet.
    /// The reply comes as "aj" and then "comecar".
    /// </summary>
    public void comecarJogoOnline(int aposta)
    {
        definirTipoJogo(configuracoes.regraID);
        Log.d ("Jogar online valendo "+aposta);
        _telaAguarde.SetActive(true);
        socket.Emit("entrarPartida", configuracoes.regraID, 2,aposta);
    }

    public void comecarJogo(int dificuldade)
    {
        // Offline game: this player always takes seat 0 and PLAYER_1 against a robot with a random
        // portrait. Polish-checkers handling is forced on after the rule set, whatever the rule
        // id.
        Settings.gameType = Settings.GameType.ONE_PLAYER;
        jogandoOnline = false;
        definirTipoJogo(configuracoes.regraID);
        meuNumero = 0;
        jogo_nome_0.text = "" + meuNome;
        jogo_foto_0.sprite = _fotoPerfil.sprite;
        jogo_nome_1.text = "Robot";
        jogo_foto_1.sprite = _fotosRobos[UnityEngine.Random.Range(0, _fotosRobos.Length)].sprite;
        Settings.isPolishCheckers = true;
        meuTurno = Dama.Board.Turn.PLAYER_1;
        carregarTelaJogo();
        _janelaGameOver.SetActive(false);

        // Difficulty 1 is beginner, 2 is intermediate, and any other value is expert.
        if (dificuldade == 1)
        {
            Settings.level = Settings.Level.BEGINNER;
        }
        else if (dificuldade == 2)
        {
            Settings.level = Settings.Level.INTERMEDIATE;
        }
        else
        {
            Settings.level = Settings.Level.EXPERT;
        }
        board = new Dama.BoardEight();
        turn = Dama.Board.Turn.PLAYER_1;
        reiniciarJogo();
    }

    private void reiniciarJogo()
    {
        isMoving = false;
        startTime = Time.time;
        jogando = true;

        // Resets the count that decides when the computer stops choosing random moves.
        totalMovimentosComputador = 0;

        total_movimentos = new int[2];
        total_pecas = new int[2];
        total_movimentos[0] = 0;
        total_movimentos[1] = 0;
        total_pecas[0] = 0;
        total_pecas[1] = 0;

        // Zerando painel de score
        jogo_movimentos_0.text = "0";
        jogo_movimentos_1.text = "0";
        jogo_pecas_0.text = "0";
        jogo_pecas_1.text = "0";

        // Montar Tabuleiro Se for a primeira vez!
        if (!tabuleiroMontado)
        {
            montarTabuleiro();
        }
        else
        {
            remontarTabuleiro();
        }
        _tabuleiro.transform.rotation = Quaternion.identity;
        if (meuNumero == 1)
        {
            _tabuleiro.transform.eulerAngles = new Vector3(0, 0, -90);
        }
        else
        {
            _tabuleiro.transform.eulerAngles = new Vector3(0, 0, 90);

        }

    }

    public void limparPossiveisJogadas()
    {
        // Squares may be null if the board was never built; those entries are skipped.
        for (int i = 0; i < casas.Length; i++)
        {
            if (casas[i] != null)
            {
                casas[i].GetComponent<Casa>().desativarPossivel();
                casas[i].GetComponent<Casa>().desativarSelecionada();
            }
        }
    }

    private void destacarPedra(int row, int col)
    {
        // Relies on the "Casa row,col" names given in montarTabuleiro; an unknown name makes Find
        // return null and the next call throw.
        GameObject casa = GameObject.Find("Casa " + row + "," + col);
        casa.GetComponent<Animator>().Play("PedraPossivelMovimentar");
    }

    private void setSelectedPiece(int row, int col)
    {
        casaSelecionada = GameObject.Find("Casa " + row + "," + col).GetComponent<Casa>();
    }

    public void selecionarPedra(int row, int col)
    {
        // Taps are ignored with an error sound unless it is this client's side to move.
        if (turn != meuTurno)
        {
            playSom(_somErro);
            return;
        }

        PieceType selectedPiece = board.pieceAt(row, col);
        if (selectedPiece != PieceType.EMPTY && selectedPiece != PieceType.NULL && !isMoving)
        {
            // Mid-capture, isJumpCompleted returns false and only the piece that must keep
            // capturing is highlighted. That check can itself reselect the piece through
            // isHadAnotherJump.
            if (!isJumpCompleted())
            {
                destacarPedra(casaSelecionada.getRow(), casaSelecionada.getCol());
            }
            else
            {
                limparPossiveisJogadas();
                movimentosLegais = board.getLegalMoves(turn);
                bool hadMove = false;
                // A piece is selectable only if some legal move starts on its square. Otherwise
                // every piece with a legal move is highlighted so the player can see which may
                // move.
                for (int mov = 0; mov < movimentosLegais.Count; mov++)
                {
                    if (movimentosLegais[mov].fromRow == row && movimentosLegais[mov].fromCol == col)
                    {
                        hadMove = true;
                        break;
                    }
                }
                if (hadMove)
                {
                    board.selectPiece(row, col);
                    GameObject _casa = GameObject.Find("Casa " + row + "," + col);
                    Casa script = _casa.GetComponent<Casa>();
                    setSelectedPiece(row, col);
                    script.ativarSelecionada();
                    playSom(_somSelecionar);
                }
                else
                {
                    playSom(_somErro);
                    for (int mov = 0; mov < movimentosLegais.Count; mov++)
                    {
                        destacarPedra(movimentosLegais[mov].fromRow, movimentosLegais[mov].fromCol);
                    }
                }
            }
        }
    }

    public void realizarMovimento(int row, int col)
    {
        // Player taps must happen on this client's turn and are counted for meuNumero; the
        // four-argument overload also serves remote and computer moves.
        if (turn != meuTurno)
        {
            playSom(_somErro);
            return;
        }
        realizarMovimento(row, col, false, meuNumero);
    }
    public void realizarMovimento(int row, int col, bool automatico, int numeroJogadorMovimento)
    {
        // Nothing happens unless a piece is selected and board.checkMove accepts the destination.
        if (board.hasPieceSelected && board.checkMove(row, col))
        {
            if (automatico)
            {
                Debug.Log("RelizarMovimento automatico");
            }
            else
            {
                Debug.Log("RelizarMovimento manual");
            }
            if (jogandoOnline)
            {
                // Envia sempre que for a vez do numero, se não o adversario nao reproduz o movimento!
                if (turn == meuTurno || jogandoComBot)
                {
                    Debug.Log("Enviar movimento");
                   // The current tick is sent with the move and then advanced. Example: with
                   // tickAtual 4 the move goes out as tick 4 and tickAtual becomes 5.
                   int tickMovimento = tickAtual;
                   tickAtual++;
                    socket.Emit("m", board.selectedRow, board.selectedCol, row, col, tickMovimento, numeroJogadorMovimento);
                }
            }

            pedraTemp[1].SetActive(false);
            pedraTemp[2].SetActive(false);
            pedraTemp[3].SetActive(false);
            pedraTemp[4].SetActive(false);
            GameObject casaDestino = GameObject.Find("Casa " + row + "," + col);
            Casa local = casaDestino.GetComponent<Casa>();
            local.definirPosicao(row, col);
            GameObject pecaTemporaria = pedraTemp[1];
            bool normal = true;
            // ANIMACAO
            if (board.pieceAt(row, col) == PieceType.PLAYER_1_NORMAL)
            {
                pecaTemporaria = pedraTemp[1];
            }
            else if (board.pieceAt(row, col) == PieceType.PLAYER_2_NORMAL)
            {
                pecaTemporaria = pedraTemp[2];
            }
            else if (board.pieceAt(row, col) == PieceType.PLAYER_1_KING)
            {
                pecaTemporaria = pedraTemp[3];
                normal = false;
            }
            else if (board.pieceAt(row, col) == PieceType.PLAYER_2_KING)
            {
                pecaTemporaria = pedraTemp[4];
                normal = false;
            }
            pecaTemporaria.transform.position = casaSelecionada.posicaoPedra();
            pecaTemporaria.transform.rotation = Quaternion.identity;
            if (meuNumero == 1 && normal)
            {
                pecaTemporaria.transform.localRotation = Quaternion.Euler(0, 0, 180);

            }

            pecaTemporaria.SetActive(true);
            // The origin square is emptied, and casaSelecionada moves to the destination before
            // concluirMovimento runs, so a further capture is checked from the landing square.
            isMoving = true;
            casaSelecionada.liberarCasa();
            playSom(_somMovimento[UnityEngine.Random.Range(0, _somMovimento.Length)]);
            casaSelecionada = local;
            concluirMovimento(row, col, automatico, numeroJogadorMovimento);
            // The half-second slide matches the 0.5-second delay in processarRemontarTabuleiro,
            // which hides the overlay and redraws the squares afterwards.
            pecaTemporaria.transform.DOMove(local.posicaoPedra(), 0.5f).SetAutoKill(false).OnKill(() =>
            {
                Debug.Log("move killed");
            }).OnComplete(() =>
            {
            });
            
        }
        else
        {
            Debug.Log("!!!!!!!!!!!!!!! MOVIMENTO PROIBIDO !!!!!!!!!!!!!!!!!!!!!!!");
        }
    }

    IEnumerator countDownJogada(int tempo)
    {
        float progresso = 0;
        // Counts down from tempo to 0 with one second per step, so the limit lasts tempo + 1
        // seconds. Example: tempo 10 shows fill 1.0, 0.9 and so on down to 0, and the countdown
        // sound plays when 5 is reached.
        for (int delay = tempo; delay >= 0; delay--)
        {
            progresso = (float)delay / tempo;
            jogo_progresso.fillAmount = progresso;
            if (delay == 5)
            {
                playSom(_somCountDown);
            }
            yield return new WaitForSeconds(1);
        }
        // When time runs out online, the server receives "timeout" with the current tick. Offline,
        // the human player loses.
        if (jogandoOnline)
        {
            socket.Emit("timeout", tickAtual);
        }
        else
        {
            // Efetivar perda do jogador humano
            exibirFimDeJogo(true);
        }
    }

    private void exibirFimDeJogo(bool forcarDerrota)
    {
        jogando = false;
        Log.d("@@@@@@@@@@@@@@@@ GAME OVER @@@@@@@@@@@@@@@@@");
        _dadosPartidaOnline.SetActive(false);
        int numPlayer1Pieces = board.getTotalPiece(PieceType.PLAYER_1_KING) + board.getTotalPiece(PieceType.PLAYER_1_NORMAL);
        int numPlayer2Pieces = board.getTotalPiece(PieceType.PLAYER_2_KING) + board.getTotalPiece(PieceType.PLAYER_2_NORMAL);

        // A win requires no forced defeat and strictly more pieces for this seat; a 3-3 tie shows
        // the defeat text.
        if (!forcarDerrota && ((meuNumero == 0 && numPlayer1Pieces > numPlayer2Pieces) || (meuNumero == 1 && numPlayer2Pieces > numPlayer1Pieces)))
        {
            _textoVitoria.SetActive(true);
            _textoDerrota.SetActive(false);
        }
        else
        {
            _textoDerrota.SetActive(true);
            _textoVitoria.SetActive(false);
        }
        _tempoTotalJogo.text = _tempoJogo.text;
        _janelaGameOver.SetActive(true);

        CalmezoAPI.intersticial_show();
    }

    public void abandonarPartida()
    {
        try
        {
            // The server is told about the abandon when a socket exists; the interstitial and the
            // profile screen follow in either case.
            if (socket != null)
            {
                socket.Emit("abandonarPartida");
            }
        }
        catch (Exception)
        {

        }
        CalmezoAPI.intersticial_show();
        carregarTelaPerfil();
    }
    private IEnumerator processarRemontarTabuleiro()
    {
        yield return new WaitForSeconds(0.5f);
        // Resetar efetcios temporarios
        pedraTemp[1].SetActive(false);
        pedraTemp[2].SetActive(false);
        pedraTemp[3].SetActive(false);
        pedraTemp[4].SetActive(false);

        total_pecas[0] = 0;
        total_pecas[1] = 0;
        // Redraws every playable square from the board model (NULL squares are skipped) and
        // recounts pieces per side. The selected square stays highlighted.
        for (int row = 0; row < board.ROWS; row++)
        {
            for (int col = 0; col < board.COLS; col++)
            {
                PieceType p = board.pieceAt(row, col);
                if (p == PieceType.EMPTY)
                {
                    GameObject _casa = GameObject.Find("Casa " + row + "," + col);
                    Casa script = _casa.GetComponent<Casa>();
                    script.liberarCasa();
                }
                else if (p != PieceType.NULL)
                {
                    GameObject _casa = GameObject.Find("Casa " + row + "," + col);
                    Casa script = _casa.GetComponent<Casa>();
                    script.definirJogador(p, meuNumero);
                    if (row == board.selectedRow && col == board.selectedCol)
                    {
                        script.ativarSelecionada();
                    }

                    if (p == PieceType.PLAYER_1_KING || p == PieceType.PLAYER_1_NORMAL)
                    {
                        total_pecas[0]++;
                    }
                    else
                    {
                        total_pecas[1]++;
                    }
                }
            }
        }
        jogo_pecas_0.text = "" + total_pecas[0];
        jogo_pecas_1.text = "" + total_pecas[1];
    }
    private void remontarTabuleiro()
    {
        // Restarting by name leaves at most one pending redraw, so a later call supersedes an
        // earlier one still waiting.
        StopCoroutine("processarRemontarTabuleiro");
        StartCoroutine("processarRemontarTabuleiro");
    }

    private void concluirMovimento(int r, int c, bool automatico, int jogadorMovimento)
    {
        // jogadorMovimento must be 0 or 1 because it indexes the per-seat counters.
        total_movimentos[jogadorMovimento]++;
        jogo_movimentos_0.text = "" + total_movimentos[0];
        jogo_movimentos_1.text = "" + total_movimentos[1];
        Log.d("Concluir Movimento do jogador " + jogadorMovimento);
        // With no further capture the board is redrawn, a capture sound plays if the finished move
        // was a jump, and the turn passes. During a chain the same side keeps moving.
        if (!isHadAnotherJump(r, c, automatico))
        {
            Debug.Log("NÃO Tem mais movimento!");
            remontarTabuleiro();
            if (board.currentMove.isJump)
            {
                playSom(_somCaptura);
            }
            changeTurn(jogadorMovimento);
        }
        else
        {
            Debug.Log("SIM Tem mais movimento!");
        }
        isMoving = false;
    }

    private void changeTurn(int jogadorMovimento)
    {
        // Online, "mv" is sent only for this seat's own moves or in a bot match, and the local
        // turn change waits for the server's "mv" event through executarMudarVez.
        if (jogandoOnline)
        {
            if (jogadorMovimento == meuNumero || jogandoComBot)
            {
                Log.d("Enviar mudar vez");
                socket.Emit("mv", tickAtual);
            }
        }
        if (jogandoOnline)
        {
            return;
        }

        if (turn == Dama.Board.Turn.PLAYER_1)
        {
            turn = Dama.Board.Turn.PLAYER_2;
            jogo_turno.sprite = casa.GetComponent<Casa>().p2.GetComponent<Image>().sprite;
        }
        else
        {
            turn = Dama.Board.Turn.PLAYER_1;
            jogo_turno.sprite = casa.GetComponent<Casa>().p1.GetComponent<Image>().sprite;
        }
        movimentosLegais = board.getLegalMoves(turn);
        casaSelecionada = null;
        board.currentMove = null;

        // Offline, running out of legal moves ends the game with the piece-count comparison in
        // exibirFimDeJogo.
        if (movimentosLegais == null)
        {
            exibirFimDeJogo(false);
        }
        else
        {
            // Offline, the computer plays PLAYER_2 and starts on its turn; the turn timer restarts
            // for whichever side moves next.
            if (Settings.gameType == Settings.GameType.ONE_PLAYER && turn == Dama.Board.Turn.PLAYER_2)
            {
                StopCoroutine("movimentoComputador");
                StartCoroutine("movimentoComputador");
            }
            try
            {
                StopCoroutine(coroutineJogada);
            }
            catch (Exception)
            {

            }
            coroutineJogada = StartCoroutine(countDownJogada(configuracoes.tempoJogada));
        }
    }

    private int totalMovimentosComputador = 0;
    private IEnumerator movimentoComputador()
    {
        // The first moves are random: totalMovimentosComputador 0 and 1 offline, or 0 to 2 online,
        // pick a random legal move after a 0.5 to 2 second wait.
        int maximoAleatorio = 1;
        if (jogandoOnline)
        {
            maximoAleatorio = 2;
        }
        if (totalMovimentosComputador <= maximoAleatorio)
        {
            System.Random rnd = new System.Random();
            int r = rnd.Next(movimentosLegais.Count);
            Move move = movimentosLegais[r];
            float esperaMaxima = 2f;
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, esperaMaxima));
            cpuMove(move);
        }
        else
        {
            // Later moves use alpha-beta search on a copy of the board, computed before the wait.
            // In a bot match the wait is 1 to 10 seconds, or 1 to 2 seconds when two or fewer
            // moves exist; offline it is 0.5 to 2 seconds.
            Move bestMove = null;
            Board newBoard = board.copyBoard(board);
            AlfaBeta alg = new AlfaBeta(newBoard);
            bestMove = alg.getMove(true);
            float esperaMaxima = 10f;
            if (jogandoComBot)
            {
                if (movimentosLegais.Count <= 2)
                {
                    esperaMaxima = 2f;
                }
                yield return new WaitForSeconds(UnityEngine.Random.Range(1f, esperaMaxima));
            }
            else
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));
            }
            if (bestMove != null)
            {

                cpuMove(bestMove);
            }
        }
        totalMovimentosComputador++;
        yield return null;
    }

    void cpuMove(Move m)
    {
        Debug.Log("@@@@@@@@@@@@@@@ CPU MOVE @@@@@@@@@@@@@@@@@@@@@@");
        int r1 = m.fromRow;
        int c1 = m.fromCol;
        // Selects and highlights the origin square like a tap, then moves as seat 1 with the
        // automatic flag, which lets a capture chain continue through isHadAnotherJump.
        board.selectPiece(r1, c1);
        GameObject _casa = GameObject.Find("Casa " + r1 + "," + c1);
        Casa script = _casa.GetComponent<Casa>();
        setSelectedPiece(r1, c1);
        script.ativarSelecionada();
        realizarMovimento(m.toRow, m.toCol, true, 1);
    }

    private bool isHadAnotherJump(int row, int col, bool isAutoMove)
    {
        Log.d(" ------------ isHadAnotherJump ");
        if (board.currentMove != null)
        {
            // Continuation is checked only after a capture that did not just crown a piece and is
            // not an undo.
            if (board.currentMove.isJump && !board.currentMove.isJustKing && !board.currentMove.isUndo)
            {
                Log.d("p1 - Comer maximo de pedras?");
                Log.d(Settings.greedyJump);
                Log.d("Total de movimentos " + board.currentMove.listOfMove.Count);
                List<Move> jumpMoves = board.getLegalJumpsFrom(turn, board.currentMove);

                    if (jumpMoves == null)
                {
                    Log.d("p2.1");
                    // With no further capture, Polish-checkers rules crown a normal piece that
                    // ended on its last column: column 0 for player 2, and for player 1 column 7
                    // on an eight board, 11 on a twelve board, 9 otherwise.
                    if (Settings.isPolishCheckers)
                    {
                        Log.d("p2.2");
                        if (col == 0)
                        {
                            if (board.pieces[row][col] == PieceType.PLAYER_2_NORMAL)
                            {
                                board.pieces[row][col] = PieceType.PLAYER_2_KING;
                                board.currentMove.isJustKing = true;
                            }
                        }
                        int row_L = Settings.boardSize == Settings.BoardSize.EIGHT ? 7 : 9;
                        if (Settings.boardSize == Settings.BoardSize.TWELVE)
                        {
                            row_L = 11;
                        }
                        if (col == row_L)
                        {
                            if (board.pieces[row][col] == PieceType.PLAYER_1_NORMAL)
                            {
                                board.pieces[row][col] = PieceType.PLAYER_1_KING;
                                board.currentMove.isJustKing = true;
                            }
                        }
                    }
                    if (Settings.isRussianCheckers)
                    {
                        board.currentMove.isJustKing = true;
                    }
                    return false;
                }
                Log.d("p3");
                // The first continuation is used. A manual move reselects the piece so the player
                // taps the next capture; an automatic move in a one-player or bot game plays it at
                // once through cpuMove.
                Move move = jumpMoves[0];
                if (!isAutoMove)
                {
                    board.selectPiece(move.fromRow,  move.fromCol);
                    setSelectedPiece(row, col);
                }
                    else if (Settings.gameType == Settings.GameType.ONE_PLAYER || jogandoComBot)
                {
                    Log.d("isAutoMove ");
                    cpuMove(move);
                }
                return true;
            }
        }
        return false;
    }

    /////////////////////////////////////  Som ////////////////////////////////////////////////
    private AudioSource audioSource;
    public void playSom(AudioClip audio)
    {
        // Sounds play only when configuracoes.audioAtivo is 1.
        if (configuracoes.audioAtivo == 1)
        {
            audioSource.PlayOneShot(audio);
        }
    }

    private bool isJumpCompleted()
    {
        // True when no piece is selected or the selected piece has no further capture. The check
        // runs isHadAnotherJump in manual mode, which can reselect the piece.
        if (casaSelecionada == null || !isHadAnotherJump(casaSelecionada.getRow(), casaSelecionada.getCol(), false))
        {
            return true;
        }
        return false;
    }
    private void montarTabuleiro()
    {
        // Replaces the board model and creates one square object per cell under boxTabuleiro;
        // casas has room for 64, so the board must be eight by eight.
        board = new Dama.BoardEight();
        PieceType[][] pieces = board.pieces;
        casas = new GameObject[64];
        int _index = 0;
        // Squares are 57 units apart starting at (-228.7, 229): columns go right up to x = 170.3,
        // and rows go down to y = -170.
        float distancia = 57f;
        float xInicial = -228.7f;
        float yInicial = 229f;
        float x = xInicial;
        float y = yInicial;
        for (int row = 0; row < pieces.Length; row++)
        {
            for (int col = 0; col < pieces[row].Length; col++)
            {
                PieceType piece = pieces[row][col];
                casas[_index] = Instantiate(casa, boxTabuleiro.transform, false);
                Casa casaScript = casas[_index].GetComponent<Casa>();
                casas[_index].transform.localPosition = new Vector3(x, y, 0);
                // These names are the lookup keys that every GameObject.Find call in this class
                // depends on.
                casas[_index].name = "Casa " + row + "," + col;
                casaScript.definirPosicao(row, col);
                casaScript.log.text = "row:" + row + " col:" + col + " (" + _index + ")";
                if (piece == PieceType.EMPTY)
                {
                    casaScript.liberarCasa();
                    // On empty squares definirCasaBranca is called for every square outside
                    // columns 3 and 4, for column 3 on even rows and for column 4 on odd rows.
                    if (col < 3 || col > 4)
                    {
                        casaScript.definirCasaBranca();
                    }
                    else if (col == 3 && row % 2 == 0)
                    {
                        casaScript.definirCasaBranca();
                    }
                    else if (col == 4 && row % 2 != 0)
                    {
                        casaScript.definirCasaBranca();
                    }
                }
                else
                {
                    casaScript.definirJogador(piece, meuNumero);
                }
                x += distancia;
                _index++;
            }
            x = xInicial;
            y -= distancia;
        }
        // The piece counters start at 12 per side; processarRemontarTabuleiro recounts them after
        // each redraw.
        jogo_pecas_0.text = "12";
        jogo_pecas_1.text = "12";
        tabuleiroMontado = true;
    }
}
