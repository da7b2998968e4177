using Dama;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A square of the board. p1 and p2 are the pieces of player 1 and player 2, one of them shown
/// when the square holds a piece; a king is drawn in gold. A tap on a piece selects it
/// (Jogo.selecionarPedra), a tap on any other square moves the selected piece there
/// (Jogo.realizarMovimento).
/// </summary>
public class Casa : MonoBehaviour, IPointerClickHandler
{
    public GameObject p1, p2;
    public GameObject selecionada;
    public Text log;
    public Color corCasaBranca = Color.white;
    public Color corRei = Color.yellow;
    private int row, col;

    public void definirPosicao(int row, int col)
    {
        this.row = row;
        this.col = col;
    }

    public int getRow()
    {
        return row;
    }

    public int getCol()
    {
        return col;
    }

    public Vector3 posicaoPedra()
    {
        return transform.position;
    }

    public void liberarCasa()
    {
        p1.SetActive(false);
        p2.SetActive(false);
        desativarSelecionada();
    }

    public void definirJogador(PieceType piece, int meuNumero)
    {
        bool jogador1 = piece == PieceType.PLAYER_1_NORMAL || piece == PieceType.PLAYER_1_KING;
        bool rei = piece == PieceType.PLAYER_1_KING || piece == PieceType.PLAYER_2_KING;
        GameObject pedra = jogador1 ? p1 : p2;
        p1.SetActive(jogador1);
        p2.SetActive(!jogador1);
        pedra.GetComponent<Image>().color = rei ? corRei : Color.white;
        // The board is turned for player 1, so its men are turned back; kings keep their rotation.
        pedra.transform.localRotation = meuNumero == 1 && !rei ? Quaternion.Euler(0, 0, 180) : Quaternion.identity;
        desativarSelecionada();
    }

    public void definirCasaBranca()
    {
        GetComponent<Image>().color = corCasaBranca;
    }

    public void ativarSelecionada()
    {
        selecionada.SetActive(true);
    }

    public void desativarSelecionada()
    {
        selecionada.SetActive(false);
    }

    public void desativarPossivel()
    {
        GetComponent<Animator>().Play("Parada");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Jogo jogo = FindObjectOfType<Jogo>();
        if (p1.activeSelf || p2.activeSelf)
        {
            jogo.selecionarPedra(row, col);
        }
        else
        {
            jogo.realizarMovimento(row, col);
        }
    }
}
