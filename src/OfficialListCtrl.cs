/*
 * Shows a simple table of four external links: the official site, a social account, the official
 * community and a serial code page that receives the player's code. The header and footer are set
 * before loading, with back leading to the menu page, and the page unlocks once the table is
 * built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using StylishRPG;

public sealed class OfficialListCtrl : BasePageCtrl {
	private const string RES_KEY_UI = "ui_official_list";

	private ResMng.Item[] items;
	
	private UIPageSimpleTable ui;

	private void Awake() {
		this.items = new ResMng.Item[] {
			new ResMng.Item( RES_KEY_UI, "PageCommon/UIPageSimpleTable" ),
		};
	}

	public override void OnActive( Type oldCtrl, IPageEvent pageEvent ) {
		base.OnActive( oldCtrl, pageEvent );
		this.SetupHeaderAndFooter();

		Main.Res.Load( this.items, () => {
			this.ui = Main.Res.CreateUI( RES_KEY_UI ).GetComponent<UIPageSimpleTable>();
			this.ui.Setup( this.GetListEntries() );
			
			Main.PageUnlock();
		} );
	}

	public override void OnDeactive( Type newCtrl ) {
		base.OnDeactive( newCtrl );

		Main.Res.DestroyUI( RES_KEY_UI );
	}

	private List<UIPageSimpleTable.Entry> GetListEntries() {
		
		return new List<UIPageSimpleTable.Entry>() {
			new UIPageSimpleTable.Entry(
				Localization.Get("DIC_OFFICIAL_SITE_MENU_SITE"),
				()=>{ Application.OpenURL( URL.OFFICIAL); }
			),
			new UIPageSimpleTable.Entry(
				Localization.Get("DIC_OFFICIAL_SITE_MENU_TWITTER"),
				()=>{ Application.OpenURL( URL.TWITTER); }
			),
			new UIPageSimpleTable.Entry(
				Localization.Get("DIC_OFFICIAL_SITE_MENU_LOBI"),
				()=>{ Lobi.OpenOfficialCommunity("valiant_knights", Main.Model.AppConfig.UrlScheme + "://page/none"); }
			),
			new UIPageSimpleTable.Entry(
				Localization.Get("DIC_OFFICIAL_SITE_MENU_SERIAL_CODE"),
				()=>{ Application.OpenURL( string.Format(URL.SERIAL_CODE, Main.Model.User.PlayerCode )); }
			)
		};
	}

	private void SetupHeaderAndFooter() {
		var titleSetting = new HomeCtrl.TitleSetting( Localization.Get( "DIC_HEADER_TITLE_OFFICIAL_SITE" ) );

		Main.Pages.HomeCtrl.SetupHeaderFooter( true, true, true, false, titleSetting, "menu" );
	}
}
