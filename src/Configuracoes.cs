/*
 * Runs a settings window for a rule choice and an audio flag. Start loads both from PlayerPrefs,
 * falls back to a rule chosen by language, and shows the matching flag. salvar maps the active
 * toggle's name to regraID, stores both values, updates the flags and hides the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


public class Configuracoes : MonoBehaviour {

	public int tempoJogada = 60;

    public string url_cdn;
    public string tela;
    public bool publicidade_aberta;
    
    public GameObject _janelaConfiguracoes;
    public Slider _audio;
    public ToggleGroup _grupoIdiomas;
    Toggle[] regras;

    public Image _bandeiraPerfil;
    public Image _bandeiraMenu;
    public Image[] _bandeiras;

    public int regraID;
    public int audioAtivo;
	// Use this for initialization
	void Start () {

        _grupoIdiomas.SetAllTogglesOff ();

        regras = _grupoIdiomas.GetComponentsInChildren<Toggle> ();

        publicidade_aberta = false;

        // -1 means no rule was ever saved. The language default is then chosen but is only written
        // to PlayerPrefs once salvar runs.
        regraID = PlayerPrefs.GetInt ("regraID", -1);
		if (regraID == -1) {
			definirRegraPadraoIdioma ();
		}

        audioAtivo = PlayerPrefs.GetInt ("audioAtivo", 1);
		if (audioAtivo == 1)
            _audio.value = 1;
        else
            _audio.value = 0;


		if (regraID >= 0) {
            // regraID indexes both the child toggles, in hierarchy order, and _bandeiras, so both
            // must follow the order of the names in salvar.
            regras[regraID].isOn = true;

			_bandeiraMenu.sprite = _bandeiras [regraID].sprite;
			_bandeiraPerfil.sprite = _bandeiras [regraID].sprite;
		}
		_janelaConfiguracoes.SetActive (false);

		Debug.Log ("---------------- audioAtivo:  " + audioAtivo);
    }

	void definirRegraPadraoIdioma(){
		
		// The language code needs at least two characters. For example, "pt-BR" gives "PT" and
		// selects 2, and any other language selects 1.
		string currentlang = I2.Loc.LocalizationManager.CurrentLanguageCode.Substring(0, 2).ToUpper();

		if (currentlang == "PT") {
			regraID = 2;
		}else{
			regraID = 1;
		}

		regras[regraID].isOn = true;

		_bandeiraMenu.sprite = _bandeiras [regraID].sprite;
		_bandeiraPerfil.sprite = _bandeiras [regraID].sprite;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void salvar()
    { 
        Toggle toggle = _grupoIdiomas.ActiveToggles().FirstOrDefault();

        switch (toggle.name)
        {
            case "Internacional": regraID = 0; break;
            case "Americana": regraID = 1; break;
            case "Brasileira": regraID = 2; break;
            case "Russa": regraID = 3; break;
            case "Espanhola": regraID = 4; break;
            // A toggle with an unlisted name falls back to 1.
            default: regraID = 1; break;
        }

		Debug.Log ("Salvar som: " + _audio.value);

		Debug.Log ("Salvar som 2 : " + (int)_audio.value);

		PlayerPrefs.SetInt("regraID", regraID);

        // The cast truncates, so any slider value below 1, such as 0.7, saves 0.
        audioAtivo = (int) _audio.value;
        PlayerPrefs.SetInt ("audioAtivo", audioAtivo);

		_bandeiraMenu.sprite = _bandeiras [regraID].sprite;
		_bandeiraPerfil.sprite = _bandeiras [regraID].sprite;
		_janelaConfiguracoes.SetActive (false);

	}


}
