/*
 * Serializable record of one character tip: an id and three strings. The public fields let a
 * serializer fill it, and the constructor sets them directly.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterTipsInfo {
	public ulong	tips_id ;
	public string	name ;
	public string	cv_name ;
	public string	desc ;

	public CharacterTipsInfo( ulong tips_id , string name , string cv_name , string desc ) {
		this.tips_id = tips_id ;
		this.name = name ;
		this.cv_name = cv_name ;
		this.desc = desc ;
	}
}
