using System;

/// <summary>
/// A player of an online match, as the server sends it: read with JsonUtility by field name.
/// </summary>
[Serializable]
public class Jogador
{
    public string id;
    public int numero;
    public string nome;
    public string foto;
    public string facebook;
}
