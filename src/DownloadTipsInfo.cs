/*
 * Serializable record of one download tip: an id, a title and a body text.
 */
using System;
using UnityEngine;

[Serializable]
public class DownloadTipsInfo {
	public ulong	tips_id ;
	public string	title ;
	public string	body ;

	public DownloadTipsInfo( ulong tips_id , string title , string body ) {
		this.tips_id = tips_id ;
		this.title = title ;
		this.body = body ;
	}
}
