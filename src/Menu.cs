/*
 * Drives the main menu. Start shows a wait screen and initializes the Facebook SDK, and
 * SetInitFacebook then either loads the profile scene for a logged-in user or hides the wait
 * screen. The buttons start a game against the computer at a chosen level or begin a Facebook
 * login.
 */
using Calmezo;
using Dama;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;
using BestHTTP;
using CodeStage.AntiCheat.ObscuredTypes;

public class Menu : MonoBehaviour {
	public GameObject _telaAguarde;
	// Use this for initialization
	void Start () {
		_telaAguarde.SetActive (true);
		FB.Init(SetInitFacebook, OnHideUnity);
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// 1 maps to BEGINNER, 2 to INTERMEDIATE and any other value to EXPERT before the game scene
	/// loads.
	/// </summary>
	public void jogarContraComputador(int dificuldade){
		if ( dificuldade == 1 ) {
			Settings.level = Settings.Level.BEGINNER;
		} else if ( dificuldade == 2 ) {
			Settings.level = Settings.Level.INTERMEDIATE;
		} else {
			Settings.level = Settings.Level.EXPERT;
		}
		SceneManager.LoadScene("Dama");
	}

	private void carregarTelaPerfil(){
		// Additive loading keeps this menu scene loaded beneath the profile.
		SceneManager.LoadScene("Perfil",LoadSceneMode.Additive);
	}

	public void logarFacebook(){
		Log.d ("Entrar Facebook");
		ObscuredPrefs.SetString("token","");
		_telaAguarde.SetActive (true);
		FB.LogInWithReadPermissions(new List<string>(){"public_profile","email","user_friends"}, LoginCallback);
	}
		
	public void LoginCallback(ILoginResult result)
	{
		string output;
		if (result.Error != null)
		{
			output="Error Response:\n"+result.Error;
		}else if (!FB.IsLoggedIn)
		{
			output = "Login cancelled by Player";
		}
		else
		{
			// Only a successful login loads the profile screen.
			output = "Login was successful!";
			ObscuredPrefs.SetString("token","");
			carregarTelaPerfil ();
		}
	}

	//Chamada quando entra na tela
	private void SetInitFacebook() {
		if (FB.IsLoggedIn) {
			FB.ActivateApp();
			carregarTelaPerfil ();
		} else {
			_telaAguarde.SetActive (false);
		}
	}

	private void OnHideUnity(bool isGameShown) {
		Log.d("OnHideUnity");
	}
}
