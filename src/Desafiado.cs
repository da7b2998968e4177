/*
 * Serializable holder for a user id, a name and two integer fields.
 */
using UnityEngine;

using SimpleJSON;
using System;




[System.Serializable]
public class Desafiado
{

	public int fake;
	public string idUsuario;
	public string nome;
	public int status;

	public Desafiado()
	{
	
	}
}
