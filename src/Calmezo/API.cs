using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using _BestHTTP = BestHTTP;
using _SimpleJSON = Calmezo.SimpleJSON;
using _MiniJSON = MiniJSON;

using UnityEngine.UI;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using UnityEngine.EventSystems;

using Facebook.Unity;
using GoogleMobileAds.Api;

using TMPro;
using System.Threading.Tasks;
using System.Text;

namespace Calmezo
{
	public class API : MonoBehaviour {
	
		public GameObject _telaLogin;
		public GameObject _telaMenu;
		public GameObject _telaCarregando;

		public GameObject _janelaLogout;
		public GameObject _janelaCadastro;
		public GameObject _janelaLogin;
		public GameObject _janelaConfiguracoes;
	
		private PopupOpener popup;
	
		// This Canvas Rect Transform is required to center dialog boxes and other elements
		protected Canvas m_canvas;

		private static string chaveApi = "YOUR_API_KEY";

		private static string urlAPI = "https://api.gamesvc.example:8899";
		private static string urlCDN = "http://photos.gamesvc.example";

		public ObscuredString idUsuario;
		public ObscuredString nome;
		public ObscuredString token;
		public ObscuredInt saldo;
		public Text _tm_nome;
		public Text _tm_saldo;
		public Text _tm_nivel;
		public Text _tm_pontos;
		public Image _tm_foto;

		public string hierarquiaCampos;

		[HideInInspector]
		public Jogo jogo;
		public bool publicidade_aberta = false;
		
		public string Admob_Android_Banner;
		public string Admob_Android_Intersticial;
		public string Admob_Android_Premiado;

		public string Admob_IOS_Banner;
		public string Admob_IOS_Intersticial;
		public string Admob_IOS_Premiado;

		public bool rewardDisponivel;
		public Presente presente;

		private RewardBasedVideoAd rewardBasedVideo;

		protected void Start() {
			
			publicidade_aberta = false;
			tamanhoBanner = AdSize.Banner;

			m_canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

			tentativasCarregarBanner = 0;

			_telaCarregando.SetActive(true);
			_telaLogin.SetActive(false);
			_telaMenu.SetActive(false);

			_janelaCadastro.SetActive(false);
			_janelaLogin.SetActive(false);
			_janelaConfiguracoes.SetActive(false);
			_janelaLogout.SetActive(false);

			loadedTexture = new Texture2D(120, 120);
			
			idUsuario = ObscuredPrefs.GetString("calmezo_idUsuario", string.Empty);
			nome = ObscuredPrefs.GetString("calmezo_nome", string.Empty);
			token = ObscuredPrefs.GetString("calmezo_token", string.Empty);
			saldo = ObscuredPrefs.GetInt("calmezo_saldo", 0);

			if (token.ToString().Length > 10 && idUsuario.ToString().Length == 36)
			{
				verificarToken();
			}
			else
			{
				exibirTelaLogin();
			}

			string appId = "YOUR_ADMOB_APP_ID";
			
			// Inicializar a Admob
			MobileAds.Initialize(appId);
			//Carregar a primeira vez um Intersticial
			admob_RequestInterstitial();
		
			// Init Recompenssa
			// Get singleton reward based video ad reference.
			this.rewardBasedVideo = RewardBasedVideoAd.Instance;

			// Called when an ad request has successfully loaded.
			rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
			// Called when an ad request failed to load.
			rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
			// Called when an ad is shown.
			rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
			// Called when the ad starts to play.
			rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
			// Called when the user should be rewarded for watching a video.
			rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
			// Called when the ad is closed.
			rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
			// Called when the ad click caused the user to leave the application.
			rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

			RequestRewardBasedVideo();

		}

		void OnDestroy()
		{
			rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
			rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
			rewardBasedVideo.OnAdOpening -= this.HandleRewardBasedVideoOpened;
			rewardBasedVideo.OnAdStarted -= this.HandleRewardBasedVideoStarted;
			rewardBasedVideo.OnAdRewarded -= this.HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed -= this.HandleRewardBasedVideoClosed;
			rewardBasedVideo.OnAdLeavingApplication -= this.HandleRewardBasedVideoLeftApplication;
		}
		
		public GameObject _janelaAlterarFoto;
		public GameObject _respostaFoto;
		public RawImage _fotoCropTemp;
		public Image _fotoAlterar;
		public Image _imagemProgressoFoto;
		public GameObject _botaoAcaoEscolherFoto;
		public GameObject _botaoSalvarFoto;

		private bool escolheuFoto = false;
		private byte[] bytesFoto;

		public void abrirJanelaAlterarFoto()
		{
			_janelaAlterarFoto.SetActive(true);
			_botaoAcaoEscolherFoto.SetActive(true);
			_botaoSalvarFoto.SetActive(false);
		}

		public void escolherFoto()
		{
			SimplyCamera.SimplyCameraManager.instance.DispatchPhotoPicker(PhotoReceived, ErrorOccured);
		}

		public void TirarFoto()
		{
			SimplyCamera.SimplyCameraManager.instance.DispatchPhotoCamera(PhotoReceived, ErrorOccured);
		}

		Texture2D duplicateTexture(Texture2D source)
		{
			RenderTexture renderTex = RenderTexture.GetTemporary(
				source.width,
				source.height,
				0,
				RenderTextureFormat.ARGB32,
				RenderTextureReadWrite.Linear);

			Graphics.Blit(source, renderTex);
			RenderTexture previous = RenderTexture.active;
			RenderTexture.active = renderTex;
			Texture2D readableText = new Texture2D(source.width, source.height);
			readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
			readableText.Apply();
			RenderTexture.active = previous;
			RenderTexture.ReleaseTemporary(renderTex);
			return readableText;
		}
		
		public void cropImagem(Texture2D imagem)
		{
			// SHOW CROPPER
			ImageCropper cropper = ImageCropper.Instance;

			ImageCropper.CropResult resultado = (bool result, Texture originalImage, Texture2D croppedImage) => 
			{
				if(result)
				{
					_botaoSalvarFoto.SetActive(true);
					this._fotoCropTemp.enabled = true;
					this._fotoCropTemp.texture = croppedImage;
					Vector2 tamanho = this._fotoCropTemp.rectTransform.sizeDelta;
					if (croppedImage.height <= croppedImage.width)
					{
						tamanho = new Vector2(400f,400f * (float)croppedImage.height/croppedImage.width);
					}
					else
					{
						tamanho = new Vector2(400f * (float)croppedImage.width/croppedImage.height,400f);
					}
					this._fotoCropTemp.rectTransform.sizeDelta = tamanho;

					Texture2D texCortada = this._fotoCropTemp.texture as Texture2D;
					_fotoAlterar.sprite = Sprite.Create(texCortada, new Rect(0.0f, 0.0f, texCortada.width, texCortada.height), new Vector2(0.5f, 0.5f));
					
					Texture2D tex2 = duplicateTexture(texCortada);
					bytesFoto = tex2.EncodeToJPG(80);
					Destroy(tex2);


				}
				else
				{
					this._fotoCropTemp.enabled = false;
				}
				
				Destroy(imagem);
				return;
			};

			ImageCropper.Settings settings = new ImageCropper.Settings
			{
				ovalSelection = false,
				autoZoomEnabled = true,
				imageBackground = Color.clear,
				selectionMinAspectRatio = 1.0f,
				selectionMaxAspectRatio = 1.0f
			};

			ImageCropper.ImageResizePolicy policy = (ref int width, ref int height) =>
			{
				
			};
			cropper.Show(imagem, resultado, settings, policy);
		}

		public void testeCrop()
		{
			byte[] pngBytes = System.IO.File.ReadAllBytes("c:/DSC01446.JPG");
			Texture2D tex = new Texture2D(500, 500);
			tex.LoadImage(pngBytes);
			cropImagem(tex);
		}

		/// <summary>
		/// Raises the photo received event.
		/// </summary>
		/// <param name="path">Path.</param>
		private void PhotoReceived(string path)
		{
			if (System.IO.File.Exists(path))
			{
				byte[] fileData = System.IO.File.ReadAllBytes(path);
				loadedTexture = new Texture2D(120, 120);
				loadedTexture.LoadImage(fileData);
				cropImagem(this.loadedTexture);
				_botaoSalvarFoto.SetActive(false);
			}
		}

		/// <summary>
		/// Raises the error occured event.
		/// </summary>
		/// <param name="message">Message.</param>
		private void ErrorOccured(string message)
		{
			Debug.LogError(message);
		}




		public void enviarFoto()
		{
			
			string platform = Application.platform.ToString();
			string url = "https://www.gamesvc.example/c/mudar_foto.php?&jogo=" + jogo.codigoJogo + "&c=YOUR_UPLOAD_KEY&p="+platform+"&token="+jogo.meuToken;

			_botaoAcaoEscolherFoto.SetActive(false);
			_botaoSalvarFoto.SetActive(false);
			_imagemProgressoFoto.gameObject.SetActive(true);
			_respostaFoto.gameObject.SetActive(false);
			_imagemProgressoFoto.fillAmount = 0.1f;

            _BestHTTP.HTTPRequest request = new _BestHTTP.HTTPRequest(new Uri(url), _BestHTTP.HTTPMethods.Post, OnFinished);
            request.RawData = bytesFoto;

			request.OnUploadProgress = OnUploadProgress;

            request.Send();
        }
        private void OnFinished(_BestHTTP.HTTPRequest originalRequest, _BestHTTP.HTTPResponse response)
        {

			string resp = response != null ? response.DataAsText : string.Empty;

			if (resp == "ok")
			{
				_respostaFoto.gameObject.SetActive(true);
				ObscuredPrefs.SetString("foto"+jogo.meuCodigoUsuario, "sim");
				jogo._fotoPerfil.sprite = _fotoAlterar.sprite;
			}
			else
			{
				_botaoAcaoEscolherFoto.SetActive(true);

				_imagemProgressoFoto.gameObject.SetActive(false);
			}
        }
		void OnUploadProgress(_BestHTTP.HTTPRequest request, long uploaded, long length)
		{
			float p = (float)uploaded / length;

			_imagemProgressoFoto.fillAmount = p;
		}


		public void atualizarConfiguracoesRemotas()
		{
			try
			{
				var defaults = new System.Collections.Generic.Dictionary<string, object>
				{
					{ "tamanho_banner", 1 },
				};
				Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(defaults);
				FetchDataAsync();
			}
			catch (System.Exception)
			{
				
			}
		}

		IEnumerator testeRemoto()
		{
			for (int i = 0; i <= 3600; i++)
			{
				yield return new WaitForSeconds(1);
				Debug.Log("Tamanho Banner=" + Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("tamanho_banner").StringValue);
			}
		}

		// Start a fetch request.
		public Task FetchDataAsync()
		{
			System.Threading.Tasks.Task fetchTask =
				Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
			return fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
		}
		void FetchComplete(Task fetchTask)
		{
			var info = Firebase.RemoteConfig.FirebaseRemoteConfig.Info;
			switch (info.LastFetchStatus)
			{
				case Firebase.RemoteConfig.LastFetchStatus.Success:

					Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
					break;
				case Firebase.RemoteConfig.LastFetchStatus.Failure:
					break;
				case Firebase.RemoteConfig.LastFetchStatus.Pending:
					break;
			}

			configurarBanner();
		}

		public void configurarBanner()
		{
			long tamanho = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("tamanho_banner").LongValue;
			Debug.Log("Tamanho Banner=" + tamanho);
			//0 = Padrão (320x50)
			//2 = Grande (320x100)
			//3 = Médio (300x250)
			//4 = Smart Banner

			tentativasCarregarBanner = 0;
            tamanhoBanner = AdSize.Banner;
            if (tamanho == 2)
            {
                tamanhoBanner = new AdSize(320, 100);
            }
            else if(tamanho == 3)
            {
                tamanhoBanner = AdSize.MediumRectangle;
            }
            else if (tamanho == 4)
            {
				tamanhoBanner = AdSize.SmartBanner;
            }
			admob_RequestBanner();
		}

		private void admob_RequestBanner()
		{
			if (ObscuredPrefs.GetString("noa", string.Empty) == "sim")
			{
				return;
			}
			#if UNITY_ANDROID
					string appId = Admob_Android_Banner;
			#elif UNITY_IOS
					string appId = Admob_IOS_Banner;
			#else
						string appId = "unexpected_platform";
			#endif

			if (admob_bannerView != null)
			{
				admob_bannerView.Destroy();
			}
			admob_bannerView = new BannerView(appId, tamanhoBanner, AdPosition.Bottom);


			// Called when an ad request failed to load.
			this.admob_bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoadBanner;

			// Called when an ad is loaded.
			this.admob_bannerView.OnAdLoaded += HandleOnAdLoadedBanner;

			AdRequest request = new AdRequest.Builder()
				.AddTestDevice(testDevice)
				.Build();

			// Load a banner ad.
			this.admob_bannerView.LoadAd(request);
		}
		#region Banner callback handlers

		private void HandleOnAdFailedToLoadBanner(object sender, AdFailedToLoadEventArgs args)
		{
			if (tentativasCarregarBanner < 10)
			{
				tentativasCarregarBanner++;
				admob_RequestBanner();
			}
		}

		public void HandleOnAdLoadedBanner(object sender, EventArgs args)
		{
			tentativasCarregarBanner = 0;
		}
		#endregion
		Texture2D loadedTexture;
        private AdSize tamanhoBanner;
		int tentativasCarregarBanner = 0;

		string testDevice = "YOUR_TEST_DEVICE_ID";

		//ADMOB INTERSTICIAL

		private void admob_RequestInterstitial()
		{
			if (ObscuredPrefs.GetString("noa", string.Empty) == "sim")
			{
				return;
			}
			#if UNITY_ANDROID
					string appId = Admob_Android_Intersticial;
			#elif UNITY_IOS
					string appId = Admob_IOS_Intersticial;
			#else
					string appId = "unexpected_platform";
			#endif


			// Initialize an InterstitialAd.
			this.admob_interstitial = new InterstitialAd(appId);

			// Called when the ad is closed.
			this.admob_interstitial.OnAdClosed += admob_InterstitialClose;

			// Create an empty ad request.
			AdRequest request = new AdRequest.Builder()
				.Build();

			// Load the interstitial with the request.
			this.admob_interstitial.LoadAd(request);
		}
		private void admob_InterstitialClose(object sender, EventArgs args)
		{
			((InterstitialAd)sender).Destroy();
		}
		public void intersticial_show()
		{
			if (ObscuredPrefs.GetString("noa", string.Empty) == "sim")
			{
				publicidade_aberta = false;
				return;
			}
			if (admob_interstitial.IsLoaded())
			{
				publicidade_aberta = true;
				admob_interstitial.Show();
			}
			else
			{
				publicidade_aberta = false;
				jogo.carregarTelaPerfil();
			}
			requisitarIntersticial();
		}

		private void requisitarIntersticial()
		{
			if (ObscuredPrefs.GetString("noa", string.Empty) == "sim")
			{
				return;
			}
			admob_RequestInterstitial();
		}

		private InterstitialAd admob_interstitial;
		private BannerView admob_bannerView;
		
		
		public void ShowRewardBasedVideo()
		{
			if (rewardBasedVideo.IsLoaded())
			{
				rewardBasedVideo.Show();
			}
			else
			{
				RequestRewardBasedVideo();
			}

		}
		public void RequestRewardBasedVideo()
		{
#if UNITY_ANDROID
    string adUnitId = Admob_Android_Premiado;
#elif UNITY_IPHONE
		string adUnitId = Admob_IOS_Premiado;
#else
		string adUnitId = "unexpected_platform";
#endif

			AdRequest request = new AdRequest.Builder()
				.Build();
			this.rewardBasedVideo.LoadAd(request, adUnitId);
		}

		public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
		{
			MonoBehaviour.print(
				"HandleRewardBasedVideoLoaded event received");
				presente.disponivel();
				rewardDisponivel = true;
		}

		public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
		{
			MonoBehaviour.print(
				"HandleRewardBasedVideoFailedToLoad event received with message: "
								 + args.Message);
			rewardDisponivel = false;
		}

		public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
		{
			MonoBehaviour.print(
				"HandleRewardBasedVideoOpened event received");
		}

		public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
		{
			MonoBehaviour.print(
				"HandleRewardBasedVideoStarted event received");
		}

		public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
		{
			presente.fechou();
		}

		public void HandleRewardBasedVideoRewarded(object sender, Reward args)
		{
			presente.concluiu(args.Amount);
		}

		public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
		{
			MonoBehaviour.print(
					"HandleRewardBasedVideoLeftApplication event received");
		}

		public string getCodigoUsuario()
		{
			return ObscuredPrefs.GetString("calmezo_idUsuario", string.Empty);
		}
		public string getIdUsuario()
		{
			return ObscuredPrefs.GetString("calmezo_idUsuario", string.Empty);
		}
		public string getToken()
		{
			return ObscuredPrefs.GetString("calmezo_token", string.Empty);
		}

		public void limparToken()
		{
			ObscuredPrefs.SetString("calmezo_token", string.Empty);
		}

		public void exibirTelaLogin()
		{
			FB.Init(SetInitFacebook, OnHideUnity);
			_telaLogin.SetActive(true);
			_telaMenu.SetActive(false);
			_telaCarregando.SetActive(false);
			_janelaLogout.SetActive(false);
		}

		public void exibirTelaMenu()
		{
			_telaLogin.SetActive(false);
			_telaMenu.SetActive(true);
			_telaCarregando.SetActive(false);

			_janelaCadastro.SetActive(false);
			_janelaLogin.SetActive(false);
			jogo.loginCalmezo(ObscuredPrefs.GetString("calmezo_token", string.Empty));
		}

		// This method shows a pop-up 
		private void abrirPopup(GameObject popup)
		{
			popup.SetActive(true);
			popup.transform.localScale = Vector3.zero;
			popup.transform.SetParent(m_canvas.transform, false);

			popup.GetComponent<Popup>().Open();

			popup.transform.Find("iconeProcessando").gameObject.SetActive(false);
			popup.transform.Find("mensagemErro").gameObject.SetActive(false);
		}

		public void abrirJanelaCadastro()
		{
			_janelaCadastro.SetActive(true);
		}
		public void abrirJanelaLogin()
		{
			_janelaLogin.SetActive(true);
		}
		public void abrirJanelaConfiguracoes()
		{
			_janelaConfiguracoes.SetActive(true);
		}

		private void verificarToken()
		{
			try {
				_BestHTTP.HTTPRequest request = new _BestHTTP.HTTPRequest(new Uri(urlAPI), _BestHTTP.HTTPMethods.Post, respostaToken);
				request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
				request.AddField("acao", "iniciar");
				request.AddField("token", token);
				request.AddField("idUsuario", idUsuario);
				request.Send();
			}
			catch(System.Exception)
			{
				
			}
		}

		private void respostaToken(_BestHTTP.HTTPRequest originalRequest, _BestHTTP.HTTPResponse response)
        {
			_SimpleJSON.JSONNode resp = _SimpleJSON.JSON.Parse("{}"); 

			string erro = string.Empty;
			if (response == null || !response.IsSuccess)
			{
				erro = "Connection error";
			}
			else
			{
				resp = _SimpleJSON.JSON.Parse(response.DataAsText); 				
				erro = resp["erro"].Value;
			}
			if (erro.Length > 0)
			{
				exibirTelaLogin();
			}
			else
			{
				string token = resp["token"].Value;
				string nome = resp["nome"].Value;
				string idUsuario = resp["idUsuario"].Value;
				int saldo = resp["saldo"].AsInt;
				
				ObscuredPrefs.SetString("calmezo_token", token);
				ObscuredPrefs.SetString("calmezo_nome", nome);
				ObscuredPrefs.SetString("calmezo_idUsuario", idUsuario);
				ObscuredPrefs.SetInt("calmezo_saldo", saldo);

				jogo.loginCalmezo(token);
			}
        }

		private void SetInitFacebook()
		{
			if (!FB.IsLoggedIn)
			{
				exibirTelaLogin();
				return;
			}
			FB.ActivateApp();
			exibirTelaMenu();
		}

		private void OnHideUnity(bool isGameShown)
		{
			Debug.Log("OnHideUnity");
		}

		public void Cadastrar()
		{
			_janelaCadastro.transform.Find(hierarquiaCampos + "BotaoAcao").gameObject.SetActive(false);
			_janelaCadastro.transform.Find(hierarquiaCampos + "iconeProcessando").gameObject.SetActive(true);

			InputField cadastroNome = _janelaCadastro.transform.Find(hierarquiaCampos + "campoNome/InputCadastroNome").GetComponent<InputField>();
			InputField cadastroEmail = _janelaCadastro.transform.Find(hierarquiaCampos + "campoEmail/InputCadastroEmail").GetComponent<InputField>();
			InputField cadastroSenha = _janelaCadastro.transform.Find(hierarquiaCampos + "campoSenha/InputCadastroSenha").GetComponent<InputField>();
			InputField cadastroSenha2 = _janelaCadastro.transform.Find(hierarquiaCampos + "campoSenha2/InputCadastroSenha2").GetComponent<InputField>();

			_BestHTTP.HTTPRequest request = new _BestHTTP.HTTPRequest(new Uri(urlAPI), _BestHTTP.HTTPMethods.Post, respostaCadastro);
            request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddField("acao", "cadastrar");
            request.AddField("nome", cadastroNome.text);
			request.AddField("email", cadastroEmail.text);
			request.AddField("senha", cadastroSenha.text);
            request.AddField("senha2", cadastroSenha2.text);
            request.Send();
		}
		
		private void respostaCadastro(_BestHTTP.HTTPRequest originalRequest, _BestHTTP.HTTPResponse response)
        {
			_janelaCadastro.transform.Find(hierarquiaCampos + "BotaoAcao").gameObject.SetActive(true);
			_janelaCadastro.transform.Find(hierarquiaCampos + "iconeProcessando").gameObject.SetActive(false);

			_SimpleJSON.JSONNode resp = _SimpleJSON.JSON.Parse("{}"); 

			string erro = string.Empty;
			if (response == null || !response.IsSuccess)
			{
				erro = "Connection error";
			}
			else
			{
                resp = _SimpleJSON.JSON.Parse(response.DataAsText); 				
				erro = resp["erro"].Value;
			}

			if (erro.Length > 0)
			{
				string erroTrans = LocalizationManager.GetTranslation(erro);
				if (erroTrans != null && erroTrans.Length > 0)
				{
					erro = erroTrans;
				}
				else
				{
					erro = "Confirm the values.";
				}
				_janelaCadastro.transform.Find(hierarquiaCampos + "mensagemErro").GetComponent<Text>().text = erro;
				_janelaCadastro.transform.Find(hierarquiaCampos + "mensagemErro").gameObject.SetActive(true);
			}
			else
			{
				string token = resp["token"].Value;
				string nome = resp["nome"].Value;
				string idUsuario = resp["idUsuario"].Value;
				int saldo = resp["saldo"].AsInt;

                ObscuredPrefs.SetString("calmezo_token", token);
                ObscuredPrefs.SetString("calmezo_nome", nome);
                ObscuredPrefs.SetString("calmezo_idUsuario", idUsuario);
                ObscuredPrefs.SetInt("calmezo_saldo", saldo);

				exibirTelaMenu();
			}
        }
		public void loginFacebook()
		{
			_telaCarregando.SetActive(true);
			var perms = new List<string>() { "public_profile", "email", "user_friends" };
			FB.LogInWithReadPermissions(perms, respostaLoginFacebook);
		}
		public void respostaLoginFacebook(ILoginResult result)
		{
			_telaCarregando.SetActive(false);
			string resp = "";
			if (result.Error != null)
			{
				resp = "Error Response:\n" + result.Error;
			}
			else if (!FB.IsLoggedIn)
			{
				resp = "Login cancelled by Player";
			}
			else
			{
				resp = "Login was successful!";
			}
		}



		public static void validarIAP(string idJogo, string idProduto, string idUsuario, string token, _BestHTTP.OnRequestFinishedDelegate respostaIAP)
        {
			string platform = Application.platform.ToString();

			_BestHTTP.HTTPRequest request = new _BestHTTP.HTTPRequest(new Uri(urlAPI + "/iapUnity"), _BestHTTP.HTTPMethods.Post, respostaIAP);
            request.SetHeader("Content-Type", "application/json");

			Dictionary<string, object> parametrosJSON = new Dictionary<string, object>();
			parametrosJSON = (Dictionary<string, object>)_MiniJSON.Json.Deserialize(token);
			parametrosJSON["idUsuario"] = idUsuario;
			parametrosJSON["codigoJogo"] = idJogo;
			string converteParametrosJSON = _MiniJSON.Json.Serialize(parametrosJSON);
			request.RawData = System.Text.Encoding.ASCII.GetBytes(converteParametrosJSON);
			
			request.Send();
        }


		public static void rank(string idJogo, string tipoRank, string tipoPartida, string idUsuario, string nome, _BestHTTP.OnRequestFinishedDelegate respostaRank)
        {
			_BestHTTP.HTTPRequest request = new _BestHTTP.HTTPRequest(new Uri(urlAPI + "/rank"), _BestHTTP.HTTPMethods.Post, respostaRank);
            request.SetHeader("Content-Type", "application/json");

			Dictionary<string, object> parametrosJSON = (Dictionary<string, object>)_MiniJSON.Json.Deserialize("{}");
			parametrosJSON["idUsuario"] = idUsuario;
			parametrosJSON["nome"] = nome;
			parametrosJSON["key"] = chaveApi;
			parametrosJSON["codigoJogo"] = idJogo;
			parametrosJSON["tipoRank"] = tipoRank;
			parametrosJSON["tipoPartida"] = tipoPartida;
			string converteParametrosJSON = _MiniJSON.Json.Serialize(parametrosJSON);
			request.RawData = System.Text.Encoding.ASCII.GetBytes(converteParametrosJSON);
			
			request.Send();
        }



		

		public void Login()
		{
			_janelaLogin.transform.Find(hierarquiaCampos + "BotaoAcao").gameObject.SetActive(false);
			_janelaLogin.transform.Find(hierarquiaCampos + "iconeProcessando").gameObject.SetActive(true);

			InputField cadastroEmail = _janelaLogin.transform.Find(hierarquiaCampos + "campoEmail/InputCadastroEmail").GetComponent<InputField>();
			InputField cadastroSenha = _janelaLogin.transform.Find(hierarquiaCampos + "campoSenha/InputCadastroSenha").GetComponent<InputField>();
			
			_BestHTTP.HTTPRequest request = new _BestHTTP.HTTPRequest(new Uri(urlAPI), _BestHTTP.HTTPMethods.Post, respostaLogin);
            request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddField("acao", "login");
			request.AddField("email", cadastroEmail.text);
			request.AddField("senha", cadastroSenha.text);
            request.Send();
		}
		
		private void respostaLogin(_BestHTTP.HTTPRequest originalRequest, _BestHTTP.HTTPResponse response)
        {
			_janelaLogin.transform.Find(hierarquiaCampos + "BotaoAcao").gameObject.SetActive(true);
			_janelaLogin.transform.Find(hierarquiaCampos + "iconeProcessando").gameObject.SetActive(false);

			_SimpleJSON.JSONNode resp = _SimpleJSON.JSON.Parse("{}"); 

			string erro = string.Empty;
			if (response == null || !response.IsSuccess)
			{
				erro = "Connection error";
			}
			else
			{
                resp = _SimpleJSON.JSON.Parse(response.DataAsText); 				
				erro = resp["erro"].Value;
			}
            
			if (erro.Length > 0)
			{
				string erroTrans = LocalizationManager.GetTranslation(erro);
				if (erroTrans != null && erroTrans.Length > 0)
				{
					erro = erroTrans;
				}
				else
				{
					erro = "Confirm the values.";
				}
				_janelaLogin.transform.Find(hierarquiaCampos + "mensagemErro").GetComponent<Text>().text = erro;
				_janelaLogin.transform.Find(hierarquiaCampos + "mensagemErro").gameObject.SetActive(true);
			}
			else
			{
				string token = resp["token"].Value;
				string nome = resp["nome"].Value;
				string idUsuario = resp["idUsuario"].Value;
				int saldo = resp["saldo"].AsInt;

				ObscuredPrefs.SetString("calmezo_token", token);
				ObscuredPrefs.SetString("calmezo_nome", nome);
				ObscuredPrefs.SetString("calmezo_idUsuario", idUsuario);
				ObscuredPrefs.SetInt("calmezo_saldo", saldo);

				_janelaLogin.SetActive(false);
				exibirTelaMenu();
			}
        }
        public void logout()
		{
			ObscuredPrefs.SetString("calmezo_token", string.Empty);
			
			if (FB.IsLoggedIn)
			{
				FB.LogOut();
			}
			exibirTelaLogin();
		}

		private void carregarFotoUsuario(string id, Image image)
		{

			string urlFoto = "https://graph.facebook.com/" + id + "/picture?width=128&height=128";
			
			if (id.Length == 36)
			{
				urlFoto = urlCDN + "/bmobi-" + id + ".jpg";
			}
			
			carregarFotoUrl(urlFoto, image);
		}
		
		private void carregarFotoUrl(string url, Image image)
		{

			if (!url.StartsWith("http"))
			{
				if (!url.StartsWith("bmobi-"))
				{
					url =  urlCDN + "/bmobi-" + url;
				}
				else
				{
					url =  urlCDN + "/" + url;
				}
			}
			_BestHTTP.HTTPRequest request = new _BestHTTP.HTTPRequest(new Uri(url), (req, resp) =>
			{
				if (req.State != _BestHTTP.HTTPRequestStates.Error)
				{
					if (resp == null || image == null)
					{
						return;
					}
					Texture2D data = resp.DataAsTexture2D;
					image.sprite = Sprite.Create(data, new Rect(0.0f, 0.0f, data.width, data.height), new Vector2(0.5f, 0.5f));
				}
				else
				{
					Debug.Log("Erro ao carregar imagem: ");
					if (req.Exception != null)
						Debug.Log(req.Exception.Message + "\n" + req.Exception.StackTrace);
				}
			});
			
			request.DisableCache = true;
			request.Send();
		}
	}
}
