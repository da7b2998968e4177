/*
 * Runs a coin prize wheel, the VIP one when _tipo is "vip" and the regular one otherwise, and
 * talks to a backend through form-encoded POST requests. Start writes the labels and probability
 * values of the slots. girar spins the wheel, and parou reads the prize from the slot it is given
 * and shows the collect button. coletar sends valorPremio to the server, whose reply updates the
 * shown and stored balance and, on the regular wheel, opens the VIP wheel three seconds later.
 * Free-spin checks ask the server whether a spin is allowed, and a reply other than ok is read as
 * seconds to wait.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Text.RegularExpressions;

using Calmezo;
using BestHTTP;
using CodeStage.AntiCheat.ObscuredTypes;
using CalmezoMisc;

using I2.MiniGames;
using I2.Loc;

using Calmezo.SimpleJSON;

using Lean.Gui;
using DG.Tweening;



public class Roleta : MonoBehaviour {
 	
 
   public GameObject[] _opcoes;
   public PrizeWheel _roleta;

   public GameObject _janelaRoletaVip;
   public GameObject _efeitoRoletaVip;

   public string _tipo;

	
	public GameObject _botaoGirar;
   public GameObject _botaoColetar;

    public GameObject _janelaRoleta;
    public Text _valorPremio;

    public Jogo jogo;

    public int valorPremio;

    private float tempoGiroGratis;

    public GameObject _efeitoMoedas;

    public GameObject _boxTempoGiroGratis;
    public Text _tempoGiro;

    public Roleta roletaVIP;

	

	/// <summary>
	/// Writes the label into the slot's Content/Text child and sets its reward probability; pos
	/// must be below _opcoes.Length, and Start fills ten slots.
	/// </summary>
	void addRoleta(int pos, string moedas, float probabilidade) {
		
		_opcoes[pos].transform.Find("Content/Text").GetComponent<Text>().text = moedas;
		_opcoes[pos].GetComponent<PrizeWheel_Reward>().Probability = probabilidade;
		
	
	}	
	
	 void OnEnable(){
		 
     }
	
	
	
	
	public void verificarGiroGratis(){
		    
		StartCoroutine(verificarRoletaGratis("normal"));
				   
			  
	}
	
	 
	  
	  
	  
	  public void coletar(){
		  
		  _efeitoMoedas.SetActive(false);
		  _botaoColetar.SetActive(false);

          StartCoroutine(processarColeta());
		  
	  }
	  
	  
	  
	  /// <summary>
	  /// The request is answered asynchronously in respostaColeta; the short wait only makes this a
	  /// coroutine and does not await the reply.
	  /// </summary>
	  IEnumerator processarColeta() {
		    HTTPRequest request = new HTTPRequest(new Uri("https://api.backend.example:8899/receber"), HTTPMethods.Post, respostaColeta);

		  request.SetHeader("Content-Type", "application/x-www-form-urlencoded");

		  request.AddField("idUsuario", jogo.meuCodigoUsuario);
          request.AddField("codigoJogo", ""+jogo.codigoJogo);
		  request.AddField("valor", ""+valorPremio);
		  request.AddField("tipo", ""+_tipo);
		  
		  Debug.Log("Meu ID: " + jogo.meuCodigoUsuario + " | Tipo Roleta" + _tipo);

		  request.Send();
		  
		   yield return new WaitForSeconds(0.1f);

	  }
	/// <summary>
	/// A null response means the request got no reply, so the collect button is shown again to
	/// allow another try.
	/// </summary>
	private void respostaColeta(HTTPRequest originalRequest, HTTPResponse response){

		  if (response == null) {
			  _botaoColetar.SetActive(true);
			  return;
		  }
		  JSONNode dadosJson = JSON.Parse(response.DataAsText);
		   var erro = dadosJson["erro"].Value;
			

		  if (erro.Length > 0) {

            jogo.playSom(jogo._somErro);

			  Debug.Log(erro);
			  
		  } else {


              jogo.playSom(jogo.loja._somCaixaRegistradora);

			  _efeitoMoedas.SetActive(true);

			  var saldo = dadosJson["saldo"].Value;
			  _valorPremio.text = ""+I2.Loc.LocalizationManager.GetTranslation("Sucesso!");
			  jogo._saldo.text = ""+saldo;

			  // saldo must be integer text, since int.Parse throws on anything else.
			  ObscuredPrefs.SetInt("calmezo_saldo", int.Parse(""+saldo));

              if (_tipo == "normal"){
                  // Stopped and started by name, so a second successful collect restarts the
                  // 3-second delay instead of queuing another VIP window.
                  StopCoroutine("exibirJanelaVip");
                  StartCoroutine("exibirJanelaVip");
              }
			  
			  
			  

		  }

   
		
	}
	
	  
	   /// <summary>
	   /// When the shop is not available, the VIP wheel is skipped and the regular window is closed
	   /// instead.
	   /// </summary>
	   public void exibirRoletaVip() {
		   

           if (!jogo.loja.lojaDisponivel) {
                _janelaRoleta.SetActive(false);
                _efeitoMoedas.SetActive(false);
                return;
            }


			  _janelaRoleta.SetActive(false);
			  _janelaRoletaVip.SetActive(true);
              _efeitoRoletaVip.SetActive(true);
			  _efeitoMoedas.SetActive(false);
			  
			  roletaVIP.exibirRoleta();
	  }
	  
	  public void exibirRoletaGratis() {		  
        
          StartCoroutine(verificarRoletaGratis("tempo"));

      }
	
	IEnumerator exibirJanelaVip()
    {

	
		
		yield return new WaitForSeconds(3); // Espera 3.
			  _janelaRoleta.SetActive(false);
			  _janelaRoletaVip.SetActive(true);
              _efeitoRoletaVip.SetActive(true);
			  roletaVIP.exibirRoleta();


              jogo.playSom(jogo._somFanfarra);
		
    }





    /// <summary>
    /// Shows the hours, minutes and seconds parts, two digits each; for example, 3725 seconds gives
    /// 01:02:05.
    /// </summary>
    string formatarTempo(float secs)
    {
		
		
		
        TimeSpan t = TimeSpan.FromSeconds( secs );

        string answer = string.Format("{0:D2}:{1:D2}:{2:D2}",
                        t.Hours,
                        t.Minutes,
                        t.Seconds,
                        t.Milliseconds);

        return answer;
    }

    /// <summary>
    /// Lowers the remaining time once per second and shows it, then enables the spin button once it
    /// is zero or below; a value of 90 shows 00:01:29 after the first second.
    /// </summary>
    IEnumerator countDownGiroGratis() {

        while (tempoGiroGratis > 0) {
            yield return new WaitForSeconds(1);
            tempoGiroGratis--;

            _tempoGiro.text = formatarTempo(tempoGiroGratis);

        }

        _botaoGirar.SetActive(true);

    }

    /// <summary>
    /// Both checks use the same endpoint; "normal" sends the reply to respostaRoletaGratis, and any
    /// other value sends it to respostaTempoGiroGratis.
    /// </summary>
    IEnumerator verificarRoletaGratis(string tipoVerificacao)
    {

	
            HTTPRequest request;

                if (tipoVerificacao == "normal")
                {
                        request = new HTTPRequest(new Uri("https://api.backend.example:8899/roletaGratis"), HTTPMethods.Post, respostaRoletaGratis);
                } else {
                        request = new HTTPRequest(new Uri("https://api.backend.example:8899/roletaGratis"), HTTPMethods.Post, respostaTempoGiroGratis);
		   }


		  request.SetHeader("Content-Type", "application/x-www-form-urlencoded");

		  request.AddField("idUsuario", jogo.meuCodigoUsuario);
          request.AddField("codigoJogo", "" + jogo.codigoJogo);

		  request.Send();
		  
		  yield return new WaitForSeconds(0.1f);
		  
		
    }
	  
	  
	 
	
	  
	  
	   public void exibirRoleta() {


            if (!jogo.loja.lojaDisponivel && _tipo == "vip")
            {
                _janelaRoleta.SetActive(false);
                _efeitoMoedas.SetActive(false);
                _efeitoRoletaVip.SetActive(false);
                return;
            }
			
			
            _efeitoMoedas.SetActive(false);
			
			_valorPremio.text = "";
			
			_botaoColetar.SetActive(false);
			
			
			
			
			// Turns off the highlight that a slot may still show from the previous spin.
			for (int i = 0; i < _opcoes.Length; i++) {

                _opcoes[i].transform.Find("Efeito").gameObject.SetActive(false);
				
			}
			
			_botaoGirar.SetActive(true);
			
			_janelaRoleta.SetActive(true);
			
			
	  }
	  
	  /// <summary>
	  /// Opens the wheel only when the reply is exactly ok; any other reply leaves everything as it
	  /// is.
	  /// </summary>
	  void respostaRoletaGratis(HTTPRequest originalRequest, HTTPResponse response){

		   string resposta = response.DataAsText;
		   
		   if (resposta == "ok"){
			   exibirRoleta();
               _boxTempoGiroGratis.SetActive(false);
		   }
		
      }

    void respostaTempoGiroGratis(HTTPRequest originalRequest, HTTPResponse response)
    {

        string resposta = response.DataAsText;
        // exibirRoleta runs in every case and, for an open wheel, turns the spin button on; the
        // branches below then set its final state.
        exibirRoleta();

        if (resposta != "ok") {


            _boxTempoGiroGratis.SetActive(true);
            _botaoGirar.SetActive(false);


            // Any reply other than ok is taken as the seconds left before the next free spin;
            // float.Parse throws if it is not a number.
            tempoGiroGratis = float.Parse("" + resposta);


            if (tempoGiroGratis <= 0)
            {
                _botaoGirar.SetActive(true);
            }
            else { 

                // Restarted by name so only one countdown lowers tempoGiroGratis at a time.
                StopCoroutine("countDownGiroGratis");
                StartCoroutine("countDownGiroGratis");

            }

        }
        else {
            _boxTempoGiroGratis.SetActive(false);
            _botaoGirar.SetActive(true);

        }

       

    }
	  
	  
	  
	  

	// Use this for initialization
	void Start () {
		// The ten labels and values below go to the slots in order; the values add up to 13.6 for
		// the VIP wheel and to 12 for the regular one.
		int pos = 0;
		
		if (_tipo == "vip") {
			
			
			addRoleta( pos++, "1 000 000" , 0.1f);
			addRoleta( pos++, "3500" , 2f);
			addRoleta( pos++, "4000", 2f);
			addRoleta( pos++, "4500" , 2f);
			addRoleta( pos++, "5000" , 2f);
			
			addRoleta( pos++, "6000", 1f);
			addRoleta( pos++, "7500", 1f);
			
			
			addRoleta( pos++, "50 000" , 1f);
			addRoleta( pos++, "250 000", 0.5f);
			
			addRoleta( pos++, "3000", 2f);
			
			
		} else {
			
			
			addRoleta( pos++, "50" , 2f);
			
			addRoleta( pos++, "75" , 2f);
			addRoleta( pos++, "100", 3f);
			addRoleta( pos++, "150" , 3f);
			addRoleta( pos++, "250" , 1f);
			
			addRoleta( pos++, "500" , 0.3f);
			addRoleta( pos++, "600" , 0.3f);
			
			addRoleta( pos++, "700", 0.2f);
			addRoleta( pos++, "800" , 0.1f);
			addRoleta( pos++, "900" , 0.1f);
			
			
		}
		
		
		
	}

     

    // Update is called once per frame
    void Update () {

       }
	
	public void girar() {
		
		// The button is hidden before spinning so the wheel cannot be started again while it
		// turns.
		_botaoGirar.SetActive(false);
		_roleta.StartSpinning();
	}
	
	public void parou(int pos) {

         _opcoes[pos].transform.Find("Efeito").gameObject.SetActive(true);

        string premio = _opcoes[pos].transform.Find("Content/Text").GetComponent<Text>().text;
		
		_valorPremio.text = premio;
		
		
		// Labels group digits with spaces, so whitespace is removed before parsing: "1 000 000"
		// becomes 1000000.
		valorPremio = int.Parse(Regex.Replace(premio, @"\s+", ""));
		
		
		
		_botaoColetar.SetActive(true);
		
		
	}
	
	
	
}
