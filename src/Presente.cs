/*
 * Runs a daily gift window. Opening it posts the user and game codes to the server. The reply is
 * either a number of seconds left or "ok", and a failed request counts as "erro". A positive
 * number starts a one-second countdown that ends, like a zero, by showing the watch box and
 * animating the gift icon. assistir shows a rewarded video, concluiu reveals the collect box, and
 * coletar posts a claim. A JSON reply without "erro" then updates the shown and stored balance.
 * Each show method turns on one of the wait/watch/collect boxes and turns off the other two.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Calmezo;
using BestHTTP;
using Calmezo.SimpleJSON;

public class Presente : MonoBehaviour{

    public GameObject _janelaPresente, _efeitoMoedas;
    public Text _tempoPresente;
    public Text _respostaPresente;
    public GameObject _boxAguarde,_boxAssistir,_boxColetar;
    public Jogo jogo;
    public Calmezo.API CalmezoAPI;
    /// <summary>
    /// Seconds until the gift is ready, as last reported by the server. The countdown lowers it,
    /// and disponivel reads it.
    /// </summary>
    float tempoPresente;
    public GameObject _iconePresente;
    
    // Start is called before the first frame update
    void Start()
    {
         // The gift icon's animation stays off until the server reports the gift as available.
         _janelaPresente.SetActive(false);
         animacaoPresente("stop");
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void exibirJanelaPresente(){
        _janelaPresente.SetActive(true);
        _boxAguarde.SetActive(false);
        _boxColetar.SetActive(false);
        _boxAssistir.SetActive(false);
        _respostaPresente.text = string.Empty;
        // The coroutine is started by name so that verificarPresente can stop it with the string
        // overload of StopCoroutine, which only finds coroutines started by name.
        StartCoroutine("verificarTempoPresente");
    }

    public void exibirBotaoAssistir(){
        _boxAguarde.SetActive(false);
        _boxColetar.SetActive(false);
        _boxAssistir.SetActive(true);
    }

    public void animacaoPresente(string acao){
        // Any value other than "play" disables the Animator.
        if(acao == "play")
            _iconePresente.GetComponent<Animator>().enabled = true;
        else
            _iconePresente.GetComponent<Animator>().enabled = false;
    }

    public void exibirColetar(){
        _boxAguarde.SetActive(false);
        _boxColetar.SetActive(true);
        _boxAssistir.SetActive(false);
    }

    IEnumerator countDownPresente() {
        _respostaPresente.text = string.Empty;
        // Each pass waits a second before decrementing, so the first text update comes one second
        // late. For example, 125 drops to 124, giving minutes 2 and seconds 4, which shows as
        // "2:04".
        while (tempoPresente > 0){
            yield return new WaitForSeconds(1);
            tempoPresente--;
            int minutes = Mathf.FloorToInt(tempoPresente / 60F);
            int seconds = Mathf.FloorToInt(tempoPresente - minutes * 60);

            string niceTime = string.Format("{0:0}:{1:00}", minutes, seconds);
            _tempoPresente.text = niceTime;
        }
        animacaoPresente("play");
        exibirBotaoAssistir();
    }

    public void exibirCountDownPresente(){
        _boxAguarde.SetActive(true);
        _boxColetar.SetActive(false);
        _boxAssistir.SetActive(false);
        // Stopping first keeps a repeated call from running two countdowns that would each lower
        // tempoPresente every second.
        StopCoroutine("countDownPresente");
        StartCoroutine("countDownPresente");
    }

    public void assistir(){
        CalmezoAPI.ShowRewardBasedVideo();
    }

    public void disponivel(){
        // Uses the same rule as respostaTempoPresente, applied to the last value received.
        if(tempoPresente <= 0 ){
            exibirBotaoAssistir();
            animacaoPresente("play");
        }else{
           exibirCountDownPresente(); 
        }
    }//END FUNCTION DISPONIVEL
    public void fechou(){
        
    }
    public void concluiu(double premio){
       exibirColetar();
    }

    public void verificarPresente(){
         StopCoroutine("verificarTempoPresente");
         StartCoroutine("verificarTempoPresente");
    }

    IEnumerator verificarTempoPresente(){
        // The reply arrives through the respostaTempoPresente callback. The coroutine only sends
        // the request and waits 0.1 s.
        HTTPRequest request = new HTTPRequest( new Uri("https://api.gamesvc.example:8899/presente"), HTTPMethods.Post, this.respostaTempoPresente );
        request.SetHeader( "Content-Type", "application/x-www-form-urlencoded" );
        
        request.AddField("idUsuario", jogo.meuCodigoUsuario);
        request.AddField("codigoJogo", ""+jogo.codigoJogo);
        request.Send();
        yield return new WaitForSeconds(0.1f);
    }
    void respostaTempoPresente( HTTPRequest originalRequest, HTTPResponse response ) {
        
        // A missing response becomes "erro", which falls through both branches below and changes
        // nothing on screen.
        string resposta = response != null ? response.DataAsText : "erro";

        Debug.Log("Resposta tempo: " + resposta);
        if(resposta!="ok" && resposta!="erro") {
            // Any reply other than "ok" or "erro" is taken as seconds. A body that isn't a number
            // makes float.Parse throw.
            tempoPresente = float.Parse(""+resposta);
            Debug.Log("tempoPresente: " + tempoPresente);
            if(tempoPresente <= 0){
            exibirBotaoAssistir();
            animacaoPresente("play");
            }else{
                exibirCountDownPresente();
             }
        }else{
            if(resposta!="erro") {//ação já executada hoje, já foi coletado
                animacaoPresente("play");
                exibirBotaoAssistir();                
            }
        }

    }

    public void coletar(){
       // The collect box stays hidden while the claim is pending. respostaColeta shows it again
       // only when no response arrives.
       _efeitoMoedas.SetActive(false);
      _boxColetar.SetActive(false);
       StartCoroutine(processarColeta());
    }

    IEnumerator processarColeta(){
        
       
        HTTPRequest request = new HTTPRequest( new Uri("https://api.gamesvc.example:8899/receber"), HTTPMethods.Post, this.respostaColeta );
        request.SetHeader( "Content-Type", "application/x-www-form-urlencoded" );
        
        request.AddField("idUsuario", jogo.meuCodigoUsuario);
        request.AddField("codigoJogo", ""+jogo.codigoJogo);
        // Every claim asks for a fixed amount of 50, tagged as a gift.
        request.AddField("valor", ""+ 50);
        request.AddField("tipo", "presente");
        request.Send();

        yield return new WaitForSeconds(0.1f);
    }

    void respostaColeta( HTTPRequest originalRequest, HTTPResponse response ) {
         if (response == null) {
             _boxColetar.SetActive(true);
             return;
         }
         JSONNode resposta = JSON.Parse(response.DataAsText);
        
        // SimpleJSON gives an empty Value for a missing key, so a reply without "erro" is treated
        // as success.
        string erro = resposta["erro"].Value;
        
        if(erro.Length > 0){
            jogo.playSom(jogo._somErro);
            Debug.Log(erro);
        }else{

            animacaoPresente("stop");
            jogo.playSom(jogo.loja._somCaixaRegistradora);
            _efeitoMoedas.SetActive(true);
            string saldo = resposta["saldo"].Value;
            _respostaPresente.text = "" + I2.Loc.LocalizationManager.GetTranslation("Sucesso!");
            
            jogo._saldo.text = ""+saldo;
            // The balance is stored under "calmezo_saldo". int.Parse throws if saldo is not an
            // integer string.
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("calmezo_saldo", int.Parse(""+saldo));
        }

    }
  
}
