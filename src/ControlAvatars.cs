using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The avatars shown while an online match waits for its opponent: this player's name and photo,
/// and the opponent's once foundPlayer.
/// </summary>
public class ControlAvatars : MonoBehaviour
{
    public Text _meuNome;
    public Image _minhaFoto;
    public Text _nomeOponente;
    public Image _fotoOponente;
    public bool foundPlayer;

    public void reset()
    {
        foundPlayer = false;
        _nomeOponente.text = "";
    }
}
