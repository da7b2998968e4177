/*
 * Shows the player's Facebook friends and lets them challenge one of them. Start asks the Graph
 * API for the friend list when the player is logged in. FriendsHndlr turns the JSON reply into
 * scroller rows whose callback is desafiarJogador, which sends the challenge with the chosen bet
 * toggle. OnEnable slides the bet list to local X 400, and OnDisable puts it back at the spot
 * stored in Start. The two buttons act as tabs: each one turns itself off and the other on.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class JanelaAmigos : MonoBehaviour {
    public Jogo jogo;
    public Button _botaoFacebook;
    public Button _botaoFavoritos;
    public EnhancedUI.SmallList<Calmezo.ScrollerData> amigosFacebook;
    public EnhancedUI.SmallList<Calmezo.ScrollerData> amigosFavoritos;
    public Calmezo.ScrollerController controllerFacebook;
    public Calmezo.ScrollerController controllerFavoritos;
    public GameObject _listaApostas;
    public GameObject _nenhumAmigo;
    private Animator anim;
    private Vector3 posicaoInicial;
    /// <summary>
    /// Kept with SetAutoKill(false) so the reference is still valid after the tween finishes,
    /// letting OnDisable kill it.
    /// </summary>
    private Tweener movimentoApostas;
    public ToggleGroup _apostas;

    void Start () {
        exibirAmigosFacebook ();
        // This stored position is what OnDisable restores.
        posicaoInicial = _listaApostas.transform.localPosition;
    }

    void OnEnable () {
        movimentoApostas = _listaApostas.transform.DOLocalMoveX (400f, 1f)
            .SetAutoKill (false)
            .OnKill (() => {
                Debug.Log ("move killed");
            })
            .OnComplete (() => {
                Debug.Log ("movimento completo!");
            });

        _nenhumAmigo.SetActive (false);
    }

    void OnDisable () {
        // Kills and undoes the slide started in OnEnable, so the next enable tweens from the
        // original spot again instead of starting at 400.
        movimentoApostas.Kill ();
        _listaApostas.transform.localPosition = posicaoInicial;
    }

    public void nenhumAmigoDisponivel () {
    }

    public void exibirAmigosFacebook () {
        Debug.Log ("Carrregar Amigos Facebook!");
        _botaoFacebook.interactable = false;
        _botaoFavoritos.interactable = true;
        _nenhumAmigo.SetActive (false);
        Dictionary<string, string> publishParams;
        publishParams = new Dictionary<string, string> ();
        // Asks for up to 1000 friends in one page. Only that page is read.
        publishParams.Add ("limit", "1000");
        // When not logged in, no request is sent and the list keeps its earlier contents.
        if (FB.IsLoggedIn) {
            FB.API ("/me/friends", HttpMethod.GET, FriendsHndlr, publishParams);
        }
    }

    public void exibirAmigosFavoritos () {
        _botaoFacebook.interactable = true;
        _botaoFavoritos.interactable = false;
    }

    /// <summary>
    /// Gives an empty string for a null or empty key or a missing key. A present value is cast to
    /// string, so a non-string value throws InvalidCastException.
    /// </summary>
    private string getDataValueForKey (Dictionary<string, object> dict, string key) {
        if (string.IsNullOrEmpty (key)) {
            return string.Empty;
        }

        object data;
        if (dict.TryGetValue (key, out data)) {
            return (string) data;
        }

        return string.Empty;
    }

    public void FriendsHndlr (IGraphResult result) {
        List<string> photo = new List<string> ();
        List<string> username = new List<string> ();

        // A failed request or an empty raw response skips parsing and leaves the previous list and
        // controller data untouched.
        if (!string.IsNullOrEmpty (result.Error) || result.RawResult.Length == 0) {
            nenhumAmigoDisponivel ();
            return;
        }

        Debug.Log (result.RawResult);

        var dict = MiniJSON.Json.Deserialize (result.RawResult) as Dictionary<string, object>;
        // Expects a JSON object with a "data" array whose entries are dictionaries holding "id"
        // and "name".
        var array = (List<object>) dict["data"];

        int _friendCount = array.Count;
        Calmezo.Log.d ("Found friends on FB, _friendCount ... " + _friendCount);

        // Each reply builds a new list, so loading again replaces the rows instead of adding
        // duplicates.
        amigosFacebook = new EnhancedUI.SmallList<Calmezo.ScrollerData> ();
        string desafiar = I2.Loc.LocalizationManager.GetTranslation ("Desafiar");
        string id = string.Empty, name = string.Empty, picture = string.Empty;
        for (int i = 0; i < _friendCount; i++) {
            id = getDataValueForKey ((Dictionary<string, object>) array[i], "id");
            name = getDataValueForKey ((Dictionary<string, object>) array[i], "name");
            // The avatar address is built from the friend id and asks for a 50 by 50 pixel image.
            picture = "https://graph.facebook.com/" + id + "/picture?width=50&height=50";
            Calmezo.Log.d (i + "/" + _friendCount + " " + id + " " + picture);
            Calmezo.ScrollerData data = new Calmezo.ScrollerData () { id = id, imgUrl = picture, texto1 = name, texto2 = desafiar, texto3 = string.Empty, texto4 = string.Empty };
            data.callback = new Calmezo.ScrollerCallback.CallbackHandler (desafiarJogador);
            amigosFacebook.Add (data);
        }

        controllerFacebook.definirDados (amigosFacebook);
        // The empty-state panel is shown only when a reply succeeds and has zero friends.
        if (_friendCount == 0) {
            _nenhumAmigo.SetActive (true);
        }
    }

    public void desafiarJogador (string id, string nome, string s3, string s4) {
        // Uses the first active toggle's name as the bet. If no toggle is on, no bet is chosen.
        Toggle tog = _apostas.ActiveToggles ().FirstOrDefault ();
        if (tog == null) {
            jogo.playSom (jogo._somErro);
            return;
        }
        // The bet passed along is the toggle GameObject's name.
        jogo.enviarDesafio (id, nome, tog.name);
    }

    void Update () {

    }
}
