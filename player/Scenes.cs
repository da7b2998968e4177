// The scenes, built as Unity would load them: each scene's objects, their fields wired, then
// Awake/OnEnable. An object that a field names is made from the field: its name, its component.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Calmezo;
using Coffee.UIExtensions;
using EnhancedUI.EnhancedScroller;
using I2.MiniGames;
using SimplyCamera;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The scenes Player.Main accepts on the command line.
    /// </summary>
    public static readonly string[] Names =
        { "Dama", "Menu", "Basics", "Sequences", "UITextGradient", "UIEffectDialogDemo", "EnhancedScrollerDemos", "SimplyCameraExample", "Teste" };

    public static void Load(string name)
    {
        // Every scene builder runs between BeginLoad and EndLoad, so all fields are wired by the
        // time EndLoad is called.
        Engine.BeginLoad();
        switch (name)
        {
            case "Dama": Dama(); break;
            // The profile screen is Jogo's _telaPerfil: the game scene's objects, on top of the menu.
            case "Perfil": Dama(); break;
            case "Menu": Fill(Add<Menu>("Menu", Canvas())); break;
            case "Basics": Basics(); break;
            // Sequences' target is a separate root object named Cube.
            case "Sequences": Add<Sequences>("Sequences", null).target = Obj("Cube", null).transform; break;
            case "UITextGradient": TextGradient(); break;
            case "UIEffectDialogDemo": Dialog(); break;
            case "EnhancedScrollerDemos": ScrollerDemos(); break;
            case "SimplyCameraExample": Camera(); break;
            case "Teste": Teste(); break;
            // An unknown name logs an error, and the load still finishes with nothing built.
            default: Debug.LogError("No scene " + name); break;
        }
        Engine.EndLoad();
    }

    // ------------------------------------------------------------------ helpers

    public static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        // Parenting happens before SetActive, so an object made inactive never starts out active
        // under its parent. A null parent makes a root object.
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A new object carrying a single new component of type T.
    /// </summary>
    public static T Add<T>(string name, Transform parent, bool active = true) where T : Component =>
        Obj(name, parent, active).AddComponent<T>();

    static Transform Canvas()
    {
        // Reuses an existing object named Canvas, so several builders within one scene share a
        // single canvas.
        var found = GameObject.Find("Canvas");
        return found != null ? found.transform : Add<Canvas>("Canvas", null).transform;
    }

    /// <summary>
    /// Makes an object for every engine-typed field left empty (named after the field, under
    /// parent, or under places[field] when given); windows (_tela*, _janela*) start hidden.
    /// </summary>
    public static void Fill(Component c, Transform parent = null, Dictionary<string, Transform> places = null)
    {
        // Objects made by Fill go under the component's own object unless a parent is given.
        parent ??= c.transform;
        foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // Skips fields that are already set, so wiring done before Fill is kept. Also skips
            // arrays and types from any assembly other than the engine's, such as strings, numbers
            // and game classes; those are wired by hand.
            if (f.GetValue(c) != null || f.FieldType.Assembly != typeof(GameObject).Assembly || f.FieldType.IsArray) continue;
            // places overrides the parent for individual field names.
            Transform at = places != null && places.TryGetValue(f.Name, out var p) ? p : parent;
            object made;
            if (f.FieldType == typeof(GameObject))
                made = Obj(f.Name, at, !(f.Name.StartsWith("_tela") || f.Name.StartsWith("_janela")));
            else if (typeof(Component).IsAssignableFrom(f.FieldType))
                made = Make(f.FieldType, f.Name, at);
            else if (f.FieldType == typeof(AudioClip) || f.FieldType == typeof(Sprite))
                made = Activator.CreateInstance(f.FieldType);
            else continue;
            // Only assets need naming here, because objects and components already got the field's
            // name through Obj.
            if (made is UnityEngine.Object o && !(made is Component) && !(made is GameObject)) o.name = f.Name;
            f.SetValue(c, made);
        }
    }

    static Component Make(Type t, string name, Transform parent)
    {
        var comp = Obj(name, parent).AddComponent(t);
        // Each image gets a sprite named like its object, which keeps Screen's listing quiet. Each
        // text starts as "" rather than null.
        if (comp is Image img) img.sprite = new Sprite { name = name };
        if (comp is Text text) text.text = "";
        return comp;
    }

    /// <summary>
    /// Images("_bandeira", 5, w) makes _bandeira0 to _bandeira4 under w.
    /// </summary>
    static Image[] Images(string prefix, int n, Transform parent) =>
        Enumerable.Range(0, n).Select(i => (Image)Make(typeof(Image), prefix + i, parent)).ToArray();

    /// <summary>A window: hidden, as Unity scenes keep them, unless shown.</summary>
    static Transform Window(string name, Transform parent, bool active = false) => Obj(name, parent, active).transform;

    static void OnClick(GameObject go, UnityEngine.Object target, string method, params object[] args) =>
        (go.GetComponent<Button>() ?? go.AddComponent<Button>()).onClick.AddPersistentListener(target, method, args);

    // ------------------------------------------------------------------ the game

    static void Dama()
    {
        // The setting that points the game's socket at the stand-in server.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("servidor", BestHTTP.Server.Address + "/socket.io/");
        Transform canvas = Canvas();
        var jogo = Add<Jogo>("Jogo", canvas);
        // Jogo's profile and menu screens are made first because the settings window places its
        // flag images into them.
        var perfil = Window("_telaPerfil", jogo.transform);
        var telaMenuJogo = Window("_telaMenu", jogo.transform);
        jogo._telaMenu = telaMenuJogo.gameObject;
        var configuracoes = ConfiguracoesWindow(canvas, perfil, telaMenuJogo);
        jogo.gameObject.AddComponent<AudioSource>();
        var api = Add<API>("API", canvas);
        var loja = Add<Loja>("Loja", canvas);
        var presente = Add<Presente>("Presente", canvas);
        // The VIP wheel is built first so the free wheel can point at it. The VIP wheel has no vip
        // argument and so points at itself.
        var roletaVip = Wheel("roletaVIP", "vip", canvas, jogo, null);
        var roleta = Wheel("roletaGratis", "normal", canvas, jogo, roletaVip);
        Add<SimplyCameraManager>("SimplyCameraManager", null);

        // These links are set before any Fill call, so Fill keeps them instead of creating new
        // objects.
        jogo.CalmezoAPI = api;
        jogo.configuracoes = configuracoes;
        jogo.loja = loja;
        jogo.presente = presente;
        jogo.roletaGratis = roleta;
        jogo.versao = "1.0";
        jogo.codigoJogo = 1;
        jogo.codigoVersao = 1;
        api.presente = presente;
        // The API shares the settings window's object rather than getting its own from Fill(api).
        api._janelaConfiguracoes = configuracoes._janelaConfiguracoes;
        // The prefix matches the Painel object that Form creates under each form window.
        api.hierarquiaCampos = "Painel/";
        api.Admob_Android_Banner = "banner";
        api.Admob_Android_Intersticial = "intersticial";
        api.Admob_Android_Premiado = "premiado";
        presente.jogo = jogo;
        presente.CalmezoAPI = api;
        loja.jogo = jogo;
        loja._roletaVIP = roletaVip;

        // Jogo's screens and windows, with what each holds.
        Transform t = jogo.transform;
        var telaJogo = Window("_telaJogo", t);
        // The board and the online-match data panel are active, so they appear as soon as their
        // hidden window is shown.
        var tabuleiro = Obj("_tabuleiro", telaJogo).transform;
        var gameOver = Window("_janelaGameOver", telaJogo);
        var dados = Obj("_dadosPartidaOnline", gameOver).transform;
        var desafio = Window("_janelaDesafio", perfil);
        var verificando = Window("_janelaVerificandoDisponibilidade", perfil);
        var alerta = Window("_telaAlerta", t);
        var aguardeAdversario = Window("_telaAguardeAdversario", perfil);
        // Maps each Jogo field name to the window its object must go under when Fill(jogo) runs.
        var places = new Dictionary<string, Transform>();
        void Put(Transform window, params string[] fields) { foreach (var f in fields) places[f] = window; }
        Put(perfil, "_nomePerfil", "_saldo", "_fotoPerfil", "_imgProgressoNivel", "_txtNivel", "botaoLoja", "_janelaDesafioCancelado");
        Put(telaJogo, "jogo_progresso", "jogo_turno", "jogo_nome_0", "jogo_movimentos_0", "jogo_pecas_0", "jogo_foto_0",
            "jogo_nome_1", "jogo_movimentos_1", "jogo_pecas_1", "jogo_foto_1", "_tempoJogo", "_janelaMenuEmJogo");
        Put(gameOver, "_textoVitoria", "_textoDerrota", "_tempoTotalJogo");
        Put(dados, "_valorAposta", "_pontosGanhos");
        Put(desafio, "_iconeRegraDesafio", "_fotoDesafiante", "_fotoDesafiado", "_nomeDesafiante", "_nomeDesafiado", "_apostaDesafio",
            "_tempoResponderDesafio", "_botoesDesafiado", "_botoesDesafiante", "_desafioAceito", "_botoesDesafioRecusado");
        Put(verificando, "_mensagemVerificandoDisponiblidade", "_mensagemIndisponivelCredito", "_mensagemIndisponivel");
        Put(alerta, "_tituloAlerta", "_textoAlerta", "_botaoOkAlerta", "_botaoCancelarAlerta", "_alertaDeTexto", "_imagemAlerta");
        Put(aguardeAdversario, "_botaoCancelarAguardando");
        // Assigned before Fill(jogo), which would otherwise create separate objects for these
        // fields.
        jogo._telaPerfil = perfil.gameObject;
        jogo._telaJogo = telaJogo.gameObject;
        jogo._tabuleiro = tabuleiro.gameObject;
        jogo.boxTabuleiro = Obj("boxTabuleiro", tabuleiro);
        jogo._janelaGameOver = gameOver.gameObject;
        jogo._dadosPartidaOnline = dados.gameObject;
        jogo._janelaDesafio = desafio.gameObject;
        jogo._janelaVerificandoDisponibilidade = verificando.gameObject;
        jogo._telaAlerta = alerta.gameObject;
        jogo._telaAguardeAdversario = aguardeAdversario.gameObject;
        // The template square. Its parts are built in CasaPrefab.
        jogo.casa = CasaPrefab();
        // Fill skips arrays, so the array fields here and on the next two lines are built by hand:
        // five hidden pedraTemp objects under the board box, three named clips and three images.
        jogo.pedraTemp = Enumerable.Range(0, 5).Select(i => Obj("pedraTemp" + i, jogo.boxTabuleiro.transform, false)).ToArray();
        jogo._somMovimento = Enumerable.Range(0, 3).Select(i => new AudioClip { name = "_somMovimento" + i }).ToArray();
        jogo._fotosRobos = Images("_fotoRobo", 3, t);
        // The avatar controller starts hidden under the profile. It is filled on its own, because
        // Fill(jogo) does not fill the objects it creates.
        jogo.controleAvatar = Add<ControlAvatars>("controleAvatar", perfil, false);
        Fill(jogo.controleAvatar);
        // The friends window is built before the button that shows it; a press on botaoAmigos
        // calls SetActive(true) on that window.
        jogo._janelaAmigos = Friends(perfil, jogo).gameObject;
        // The profile's buttons that open a window.
        OnClick(Obj("botaoAmigos", perfil), jogo._janelaAmigos, "SetActive", true);
        // Fields named in places go under their windows; every other empty field goes under Jogo.
        Fill(jogo, t, places);

        // API's screens, and the forms' fields at the paths Cadastrar and Login find them by.
        var telaMenu = Window("_telaMenu", api.transform);
        api._telaMenu = telaMenu.gameObject;
        Fill(api, api.transform, new[] { "_tm_nome", "_tm_saldo", "_tm_nivel", "_tm_pontos", "_tm_foto" }.ToDictionary(f => f, f => telaMenu));
        // Each entry "parent/field" becomes a parent object under Painel holding an InputField.
        // The login form reuses the sign-up form's names.
        Form(api._janelaCadastro, "campoNome/InputCadastroNome", "campoEmail/InputCadastroEmail", "campoSenha/InputCadastroSenha", "campoSenha2/InputCadastroSenha2");
        Form(api._janelaLogin, "campoEmail/InputCadastroEmail", "campoSenha/InputCadastroSenha");
        foreach (var f in new[] { "_respostaFoto", "_fotoCropTemp", "_fotoAlterar", "_imagemProgressoFoto", "_botaoAcaoEscolherFoto", "_botaoSalvarFoto" })
        {
            // Some of these fields hold components and others objects. Either way, the object is
            // moved into the photo-change window.
            var go = typeof(API).GetField(f).GetValue(api) is Component c ? c.gameObject : (GameObject)typeof(API).GetField(f).GetValue(api);
            go.transform.SetParent(api._janelaAlterarFoto.transform);
        }

        Fill(presente);
        // Fill placed these under Presente, so they are moved into the gift window afterwards.
        foreach (var f in new[] { presente._boxAguarde, presente._boxAssistir, presente._boxColetar, presente._tempoPresente.gameObject, presente._respostaPresente.gameObject, presente._efeitoMoedas })
            f.transform.SetParent(presente._janelaPresente.transform);
        presente._iconePresente.AddComponent<Animator>();

        // The shop: its list of rows and the VIP wheel's price.
        var lista = loja.gameObject.AddComponent<ScrollerController>();
        // Fill(loja) must run before Scroller, which needs the _telaLoja object that Fill creates.
        Fill(loja);
        Scroller(lista, loja._telaLoja.transform);
        foreach (var f in new[] { loja._aguardandoValidacao, loja._respostaValidacao, loja._textoResposta.gameObject })
            f.transform.SetParent(loja._telaValidacao.transform);

        var opener = Add<PopupOpener>("PopupOpener", canvas);
        // A popup template holding a Popup and a Text named texto.
        var popup = Engine.Prefab(Obj("Popup", null));
        popup.AddComponent<Popup>();
        Make(typeof(Text), "texto", popup.transform);
        opener.popupPrefab = popup;
    }

    static Configuracoes ConfiguracoesWindow(Transform canvas, Transform perfil, Transform menu)
    {
        var c = Add<Configuracoes>("Configuracoes", canvas);
        // Active at load: Start reads the rules' toggles from it, then hides it.
        var window = Window("_janelaConfiguracoes", canvas, true);
        c._janelaConfiguracoes = window.gameObject;
        // Five rule toggles share one ToggleGroup, so turning one on turns the others off.
        c._audio = Add<Slider>("_audio", window);
        c._grupoIdiomas = Add<ToggleGroup>("_grupoIdiomas", window);
        foreach (var regra in new[] { "Internacional", "Americana", "Brasileira", "Russa", "Espanhola" })
            Add<Toggle>(regra, c._grupoIdiomas.transform).group = c._grupoIdiomas;
        c._bandeiras = Images("_bandeira", 5, window);
        // The profile and menu flags are placed in those screens; the rest of the settings fields
        // go under the canvas.
        Fill(c, canvas, new Dictionary<string, Transform> { ["_bandeiraPerfil"] = perfil, ["_bandeiraMenu"] = menu });
        c.url_cdn = "http://cdn.local/fotos";
        return c;
    }

    static void Form(GameObject window, params string[] fields)
    {
        // Each form gets a Painel with an action button, plus a processing icon and an error text
        // that both start hidden, before its input fields.
        var painel = Obj("Painel", window.transform).transform;
        Obj("BotaoAcao", painel);
        Obj("iconeProcessando", painel, false);
        Add<Text>("mensagemErro", painel, false);
        foreach (var f in fields)
        {
            var parts = f.Split('/');
            // Each entry must contain a slash; without one, parts[1] throws.
            Add<InputField>(parts[1], Obj(parts[0], painel).transform);
        }
    }

    static GameObject CasaPrefab()
    {
        var casa = Engine.Prefab(Obj("Casa", null));
        casa.AddComponent<Image>().color = new Color(0.4f, 0.25f, 0.1f);
        casa.AddComponent<Animator>();
        var script = casa.AddComponent<Casa>();
        // The pieces' images are named p1 and p2 after their objects, so Screen omits their
        // sprites. The selection marker starts hidden, so Board shows no "*" until something is
        // selected.
        script.p1 = Make(typeof(Image), "p1", casa.transform).gameObject;
        script.p2 = Make(typeof(Image), "p2", casa.transform).gameObject;
        script.selecionada = Obj("selecionada", casa.transform, false);
        script.log = (Text)Make(typeof(Text), "log", casa.transform);
        return casa;
    }

    /// <summary>A wheel of ten options, each with its prize text, its effect and its probability.</summary>
    static Roleta Wheel(string name, string tipo, Transform canvas, Jogo jogo, Roleta vip)
    {
        var roleta = Add<Roleta>(name, canvas);
        roleta._tipo = tipo;
        roleta.jogo = jogo;
        // Given no VIP wheel, the wheel refers to itself.
        roleta.roletaVIP = vip ?? roleta;
        var janela = Window("_janelaRoleta", roleta.transform);
        roleta._janelaRoleta = janela.gameObject;
        roleta._roleta = Add<PrizeWheel>("_roleta", janela);
        // parou runs when the wheel reports its chosen reward.
        roleta._roleta.OnRewardSelected.AddListener(roleta.parou);
        // Ten options, each holding Content/Text for its prize and a hidden Efeito object.
        roleta._opcoes = Enumerable.Range(0, 10).Select(i =>
        {
            var opcao = Obj("opcao" + i, roleta._roleta.transform);
            opcao.AddComponent<PrizeWheel_Reward>();
            Add<Text>("Text", Obj("Content", opcao.transform).transform);
            Obj("Efeito", opcao.transform, false);
            return opcao;
        }).ToArray();
        // The free wheel shares the VIP wheel's window and effect, while the VIP wheel uses its
        // own.
        roleta._janelaRoletaVip = vip != null ? vip._janelaRoleta : janela.gameObject;
        roleta._efeitoRoletaVip = vip != null ? vip._efeitoRoletaVip : Obj("_efeitoRoletaVip", janela, false);
        roleta._boxTempoGiroGratis = Obj("_boxTempoGiroGratis", janela, false);
        // The spin-timer text goes inside the hidden free-spin box; the other fields go into the
        // wheel's window.
        Fill(roleta, janela, new Dictionary<string, Transform> { ["_tempoGiro"] = roleta._boxTempoGiroGratis.transform });
        return roleta;
    }

    static void Scroller(ScrollerController controller, Transform parent)
    {
        controller.scroller = Add<EnhancedScroller>("scroller", parent);
        var cell = Engine.Prefab(Obj("Cell", null));
        var view = cell.AddComponent<ScrollerView>();
        Fill(view);
        // A click on a cell calls clickBotao on its own view.
        OnClick(cell, view, "clickBotao");
        controller.cellViewPrefab = view;
        controller.altura = 100;
    }

    static JanelaAmigos Friends(Transform parent, Jogo jogo)
    {
        // Starts hidden until the profile's botaoAmigos shows it.
        var amigos = Add<JanelaAmigos>("_janelaAmigos", parent, false);
        amigos.jogo = jogo;
        amigos.controllerFacebook = Add<ScrollerController>("controllerFacebook", amigos.transform);
        amigos.controllerFavoritos = Add<ScrollerController>("controllerFavoritos", amigos.transform);
        Scroller(amigos.controllerFacebook, amigos.controllerFacebook.transform);
        Scroller(amigos.controllerFavoritos, amigos.controllerFavoritos.transform);
        Fill(amigos);
        // Four bet toggles joined to the _apostas group that Fill(amigos) created.
        foreach (var aposta in new[] { "100", "500", "1000", "5000" })
            Add<Toggle>(aposta, amigos._apostas.transform).group = amigos._apostas;
        return amigos;
    }

    // ------------------------------------------------------------------ demos

    static void Basics()
    {
        var basics = Add<Basics>("Basics", null);
        basics.cubeA = Obj("CubeA", null).transform;
        basics.cubeB = Obj("CubeB", null).transform;
        // CubeB starts 3 units along x from CubeA at the origin.
        basics.cubeB.position = new Vector3(3, 0, 0);
    }

    static void TextGradient()
    {
        var text = Add<Text>("Text", Canvas());
        text.text = "Damas";
        // The gradient runs from pure red to pure blue across the text "Damas".
        var gradient = text.gameObject.AddComponent<UITextGradient>();
        gradient.m_color1 = new Color(1, 0, 0);
        gradient.m_color2 = new Color(0, 0, 1);
        text.gameObject.AddComponent<SetDirty>().m_graphic = text;
    }

    static void Dialog()
    {
        // The dialog starts inactive, with an Animator and a captured image under it.
        var dialog = Add<Coffee.UIExtensions.UIEffectDialogDemo>("Dialog", Canvas(), false);
        dialog.gameObject.AddComponent<Animator>();
        Add<UIEffectCapturedImage>("CapturedImage", dialog.transform);
    }

    static void ScrollerDemos()
    {
        var canvas = Canvas();
        var demos = Obj("EnhancedScrollerDemos", canvas).transform;
        Fill(Add<EnhancedScrollerDemos.SuperSimpleDemo.CellView>("SuperSimpleDemo", demos));
        Fill(Add<EnhancedScrollerDemos.JumpToDemo.CellView>("JumpToDemo", demos));
        var multiple = Obj("MultipleCellTypesDemo", demos).transform;
        Fill(Add<EnhancedScrollerDemos.MultipleCellTypesDemo.CellViewHeader>("Header", multiple));
        Fill(Add<EnhancedScrollerDemos.MultipleCellTypesDemo.CellViewRow>("Row", multiple));
        Add<EnhancedScrollerDemos.MultipleCellTypesDemo.CellViewFooter>("Footer", multiple);
        var remote = Add<EnhancedScrollerDemos.RemoteResourcesDemo.CellView>("RemoteResourcesDemo", demos);
        Fill(remote);
        remote.defaultSprite = new Sprite { name = "defaultSprite" };
        // The demos' controllers hand each cell view its data.
        Engine.Post(() =>
        {
            // Runs in the callback given to Engine.Post rather than during the build itself.
            demos.Find("SuperSimpleDemo").GetComponent<EnhancedScrollerDemos.SuperSimpleDemo.CellView>().SetData(new EnhancedScrollerDemos.SuperSimpleDemo.Data { someText = "Lorem ipsum" });
            demos.Find("JumpToDemo").GetComponent<EnhancedScrollerDemos.JumpToDemo.CellView>().SetData(new EnhancedScrollerDemos.JumpToDemo.Data { cellText = "Cell Data Index 42" });
            multiple.Find("Header").GetComponent<EnhancedScrollerDemos.MultipleCellTypesDemo.CellViewHeader>().SetData(new EnhancedScrollerDemos.MultipleCellTypesDemo.HeaderData { category = "Best scores" });
            multiple.Find("Row").GetComponent<EnhancedScrollerDemos.MultipleCellTypesDemo.CellViewRow>().SetData(
                new EnhancedScrollerDemos.MultipleCellTypesDemo.RowData { userName = "Ana", userAvatarSpritePath = "avatar", userHighScore = 1234567 });
            multiple.Find("Footer").GetComponent<EnhancedScrollerDemos.MultipleCellTypesDemo.CellViewFooter>().SetData(new EnhancedScrollerDemos.MultipleCellTypesDemo.FooterData());
            remote.SetData(new EnhancedScrollerDemos.RemoteResourcesDemo.Data { imageUrl = "http://images.local/demo.png", imageDimensions = new Vector2(1, 1) });
        });
    }

    static void Teste()
    {
        var teste = Add<Teste>("Teste", null);
        // Canvas() adds a Canvas component when it creates the object, so GetComponent finds one
        // in that case.
        teste.canvas = Canvas().GetComponent<Canvas>();
        Fill(teste, teste.canvas.transform);
    }

    static void Camera()
    {
        Add<SimplyCameraManager>("SimplyCameraManager", null);
        var example = Add<SimplyCameraExample>("SimplyCameraExample", null);
        // The Renderer and VideoPlayer are both placed on the example's own object.
        example.renderer = example.gameObject.AddComponent<Renderer>();
        example.videoPlayer = example.gameObject.AddComponent<UnityEngine.Video.VideoPlayer>();
    }
}
