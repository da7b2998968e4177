/*
 * Runs the in-game store on Unity IAP. Start creates the purchasing configuration and asks a
 * remote service for the product list. respostaListaProdutos registers each listed id as a
 * consumable and starts UnityPurchasing, whose OnInitialized call fills listaLoja with names and
 * localized prices and marks the store available. comprar and comprarRoleta start a purchase,
 * ProcessPurchase sends the receipt to API.validarIAP, and respostaIAP shows the server's answer,
 * updating the balance or the no-ads flag or spinning the VIP wheel. comprouRoleta, set when a
 * purchase starts, decides which screens and outcomes apply.
 */
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Calmezo;
using Calmezo.SimpleJSON;
using CodeStage.AntiCheat.ObscuredTypes;
using EnhancedUI;
using Firebase.Analytics;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Loja : MonoBehaviour, IStoreListener {
  public Jogo jogo;
  public SmallList<ScrollerData> listaLoja;
  private ScrollerController controllerLoja;
  public GameObject _telaLoja, _telaValidacao, _aguardandoValidacao, _respostaValidacao;
  public Text _textoResposta, _precoRoletaVip;
  public Roleta _roletaVIP;
  public AudioClip _somCaixaRegistradora;

  private IStoreController controller;
  private IExtensionProvider extensions;
  private Product itemCompra;
  /// <summary>
  /// Sent as the key form field of the product-list request.
  /// </summary>
  private string chaveApi = "YOUR_API_KEY";
  private ConfigurationBuilder builder;
  /// <summary>
  /// Raw product-list JSON, kept so iniciouIAP can read names and texts after the store
  /// initializes.
  /// </summary>
  private string jsonLoja;
  /// <summary>
  /// True while the current purchase is the VIP wheel; it hides the validation screens and makes a
  /// successful answer spin _roletaVIP.
  /// </summary>
  public bool comprouRoleta;
  public GameObject _botaoRestaurar;
  /// <summary>
  /// False until OnInitialized; abrirLoja only plays the error sound before then.
  /// </summary>
  public bool lojaDisponivel;
  private ITransactionHistoryExtensions m_TransactionHistoryExtensions;
  private IExtensionProvider Extensions { get; set; }

  // Use this for initialization
  void Start () {
    lojaDisponivel = false;
    controllerLoja = GetComponent<ScrollerController>();
    // The builder must exist before the product list arrives, because respostaListaProdutos adds
    // products to it.
    builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
    carregarListaProdutos();
    _telaValidacao.SetActive (false);
    _telaLoja.SetActive (false);
  }

  void OnEnable(){
  }

  void OnDisable(){
  }
  void Update(){

  }

  /// <summary>
  /// The request runs by itself, and its reply reaches respostaListaProdutos as a callback; the
  /// one-second wait does not hold anything back for it.
  /// </summary>
  IEnumerator listaProdutosRemota(){
    HTTPRequest request = new HTTPRequest(new System.Uri ("https://api.loja.example:8899/listarIap"), HTTPMethods.Post, respostaListaProdutos);
    request.SetHeader ("Content-Type", "application/x-www-form-urlencoded");
    request.AddField ("key", chaveApi);
    request.AddField ("codigoJogo",""+jogo.codigoJogo);
    request.Send ();

    yield return new WaitForSeconds (1);

  }

  public void carregarListaProdutos(){
    StartCoroutine ("listaProdutosRemota");
  }

  void respostaListaProdutos(HTTPRequest originalRequest, HTTPResponse response){
    // A failed or missing response returns early, so purchasing is never initialized and the store
    // stays unavailable.
    if (response == null || !response.IsSuccess) {
      return;
    }

    // Replaced here and filled later by iniciouIAP.
    listaLoja = new SmallList<ScrollerData>();

    jsonLoja = response.DataAsText;

    JSONNode itens = JSON.Parse (jsonLoja);
    // Expects a JSON array of objects with an id; each becomes a consumable product, in array
    // order.
    for (int i = 0; i < itens.Count; i++) {
      builder.AddProduct ((string)itens [i] ["id"], ProductType.Consumable);
    }

    UnityPurchasing.Initialize (this, builder);
  }

  public void abrirLoja(){
    if (!lojaDisponivel) {
      jogo.playSom (jogo._somErro);
      return;
    }
    _telaValidacao.SetActive (false);
    _telaLoja.SetActive (true);
    _botaoRestaurar.SetActive (false);
    controllerLoja.definirDados (listaLoja);
  }

  public void comprarRoleta(){
    comprouRoleta = true;
    // Takes the last product, the one iniciouIAP treats as the VIP wheel because it comes from the
    // last JSON entry.
    Product[] itens = controller.products.all;
    try {
      controller.InitiatePurchase (itens [itens.Length - 1]);
    }
    catch(System.Exception e)
    {
      Debug.Log ("Erro ao comprar Roleta IAP");
      Debug.Log(e.StackTrace);
    }
  }

  public void comprar(string id, string nome, string s3, string s4){
    comprouRoleta = false;
    _telaValidacao.SetActive (true);
    _aguardandoValidacao.SetActive (true);
    _respostaValidacao.SetActive (false);
    FirebaseAnalytics.LogEvent("Comprar_item_"+id);
    Product[] itens = controller.products.all;
    // Falls back to the first product when no product has the given id.
    Product item = itens[0];
    for (int i = 0; i < itens.Length; i++) {
      if (itens [i].definition.id == id) {
        item = itens [i];
        break;
      }
    }
    Debug.Log ("Comprar item: "+item.definition.id);
    try {
      controller.InitiatePurchase (item);
    }
    catch(System.Exception e)
    {
      Debug.Log ("Erro ao inicializar IAP");
      Debug.Log(e.StackTrace);
    }
  }


  /// <summary>
  /// Pairs the i-th store product with the i-th JSON node, so products.all must hold at least as
  /// many entries, in the same order. The last node only sets _precoRoletaVip and stays out of
  /// listaLoja; with 5 nodes, 4 rows are listed.
  /// </summary>
  void iniciouIAP (IStoreController controller, IExtensionProvider extensions){
    lojaDisponivel = true;
    jogo.botaoLoja.interactable = true;
    m_TransactionHistoryExtensions = extensions.GetExtension<ITransactionHistoryExtensions> ();
    Debug.Log ("Iniciou o IAP normalmente.");
    Product[] itens = controller.products.all;

    JSONNode nodes = JSON.Parse (jsonLoja);
    int totalNodes = nodes.Count;

    for(int i=0; i<totalNodes; i++){
      // Placeholder shown when the store gives no localized price.
      string txt = "$ ?,??";
      if (itens [i].metadata.localizedPriceString != null) {
        txt = itens [i].metadata.localizedPriceString;
      }
      if (i+1 == totalNodes) { //Última posição, roleta vip
        _precoRoletaVip.text = txt;
      } else {
        listaLoja.Add (new ScrollerData (){ id = (string)nodes [i] ["id"], texto1 = (string)nodes [i] ["n"], texto2 = (string)nodes [i] ["b"], texto3 = (string)nodes [i] ["t"], texto4 = txt, callback = comprar });
      }
    }
  }

  public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
    this.controller = controller;
    this.extensions = extensions;
    jogo.botaoLoja.interactable = false;
    iniciouIAP (controller, extensions);
  }

  public void OnInitializeFailed(InitializationFailureReason error) {
    Debug.Log ("Erro ao iniciar IAP: "+error);
    lojaDisponivel = false;
    switch (error){
    case InitializationFailureReason.AppNotKnown:
      Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
      break;
    case InitializationFailureReason.PurchasingUnavailable:
      // Ask the user if billing is disabled in device settings.
      Debug.Log("Billing disabled!");
      break;
    case InitializationFailureReason.NoProductsAvailable:
      // Developer configuration error; check product metadata.
      Debug.Log("No products available for purchase!");
      break;
    }
  }

  public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
    Debug.Log ("Recebeu compra ");
    Debug.Log (e.purchasedProduct.metadata.localizedTitle);

    // An empty user code is read from the stored prefs first.
    if ( jogo.meuCodigoUsuario.Length == 0 ) {
      jogo.meuCodigoUsuario = ObscuredPrefs.GetString ("codigoUsuario", "");
    }

    // Without a user code the purchase is returned as Pending, leaving the transaction unfinished.
    // With one, Complete is returned as soon as the receipt is sent, before the server answers.
    if ( jogo.meuCodigoUsuario.Length > 0 ) {
      itemCompra = e.purchasedProduct;
      if (!comprouRoleta) {
        _aguardandoValidacao.SetActive (true);
        _respostaValidacao.SetActive (false);
      }

      Debug.Log ("validarIAP de "+itemCompra.definition.id);
      API.validarIAP(""+jogo.codigoJogo,itemCompra.definition.id,jogo.meuCodigoUsuario,e.purchasedProduct.receipt,respostaIAP);
      return PurchaseProcessingResult.Complete;
    }
    return PurchaseProcessingResult.Pending;
  }

  public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
    Debug.Log ("Erro compra: "+p);
    Debug.Log ("Store specific error code: " + m_TransactionHistoryExtensions.GetLastStoreSpecificPurchaseErrorCode());
    if (m_TransactionHistoryExtensions.GetLastPurchaseFailureDescription() != null)
      Debug.Log ("Purchase failure description message: " + m_TransactionHistoryExtensions.GetLastPurchaseFailureDescription().message);
    FirebaseAnalytics.LogEvent("erro_compra_"+i.definition.id);
    jogo.playSom (jogo._somErro);
    // A wheel purchase shows no validation screen, only the error sound.
    if (!comprouRoleta) {
      _telaValidacao.SetActive (true);
      _aguardandoValidacao.SetActive (false);
      _respostaValidacao.SetActive (true);
      _textoResposta.text = "" + p;
    }
  }

  void respostaIAP(HTTPRequest originalRequest, HTTPResponse response){
    JSONNode resp = JSON.Parse (response.DataAsText);
    Debug.Log ("Resposta IAP ");
    Debug.Log (resp);
    // A non-empty erro field means the server rejected the purchase; the text to show is in mens.
    string erro = resp ["erro"].Value;
    if (!comprouRoleta) {
      _telaValidacao.SetActive (true);
      _aguardandoValidacao.SetActive (false);
      _respostaValidacao.SetActive (true);
    }

    if (erro.Length > 0) { //mostrar erro
      jogo.playSom (jogo._somErro);
      string msg = resp ["mens"].Value;

      _textoResposta.text = "" + msg;

    } else { //compra ok
      if (comprouRoleta) {
        jogo.playSom (jogo._somSucesso);
        _roletaVIP.girar ();
      } else {
        string noa = resp ["noa"].Value;
        // sim marks the ad-removal product. Any other successful answer carries the new coin
        // balance in saldo, which is shown and stored as an int.
        if (noa == "sim") {
          ObscuredPrefs.SetString("noa","sim");
          _textoResposta.text = "" + LocalizationManager.GetTranslation ("PublicidadeRemovida");
        } else {
          string saldo = resp ["saldo"].Value;
          jogo._saldo.text = "" + saldo;
          ObscuredPrefs.SetInt("calmezo_saldo", int.Parse(""+saldo));
          _textoResposta.text = "" + LocalizationManager.GetTranslation ("CompraSucesso");
        }
        jogo.playSom(_somCaixaRegistradora);
      }
    }
  }
  public void restaurarCompras(){
    // Fetch the Apple store-specific subsystem, and call RestoreTransactions.
    if (Application.platform == RuntimePlatform.OSXPlayer ||
      Application.platform == RuntimePlatform.IPhonePlayer ) {
      // Begin the asynchronous process of restoring purchases. Expect a confirmation response in
      // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
      Debug.Log("RestorePurchases started ...");
      var apple = extensions.GetExtension<IAppleExtensions>();
      apple.RestoreTransactions((result) => {
        // The first phase of restoration. If no more responses are received on ProcessPurchase then
        // no purchases are available to be restored.
        Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
      });
    } else {
      Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
    }
  }

  void OnDeferred(Product item) {
    // Only logs the deferred product id.
    Debug.Log ("Purchase deferred: " + item.definition.id);
  }
}
