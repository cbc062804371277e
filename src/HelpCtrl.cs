/*
 * Shows the help top page as a table with one row per help category followed by two contact rows.
 * OnActive sets the header and footer, then loads the table prefab listed in items; the table is
 * built and the page unlocked only in the load callback. If the page was opened through a
 * UrlPageEvent naming a valid category, control passes straight to HelpSubCtrl for that category.
 * Awake must have run before OnActive so that items exists, and OnDeactive destroys the UI created
 * under the same key.
 */
using StylishRPG;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HelpCtrl : BasePageCtrl
{
	const string RES_KEY_UI = "ui_help";

	/// <summary>
	/// Built in Awake and handed to Main.Res.Load; RES_KEY_UI links the loaded prefab to CreateUI
	/// and DestroyUI.
	/// </summary>
	private ResMng.Item[] items;
	private UIPageSimpleTable ui;

	void Awake()
	{
		items = new[]
		{
			new ResMng.Item(RES_KEY_UI, "PageCommon/UIPageSimpleTable"),
		};
	}

	public override void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);

		SetupHeaderAndFooter();

		// The table can only be created after the prefab has loaded, so all UI work and the unlock
		// happen inside this callback.
		Main.Res.Load(items, () =>
		{
			// UI
			ui = Main.Res.CreateUI(RES_KEY_UI, fullScreenContent: false).GetComponent<UIPageSimpleTable>();
			ui.Setup(GetHelpCategoryEntries());

			// 画面遷移情報
			var category = CheckPageEvent(pageEvent);
			// With a category from the URL, the page is unlocked with false instead of the default
			// and the sub page opens at once; otherwise the plain unlock below runs.
			if (category != null)
			{
				Main.PageUnlock(false);
				OnCategoryCellClick(category);
				return;
			}

			Main.PageUnlock();
		});
	}

	private List<UIPageSimpleTable.Entry> GetHelpCategoryEntries()
	{
		// Category rows come first, in RetrieveAll order, then the two fixed contact rows; each
		// lambda captures its own category.
		var entries = BaseHelpCategoriesPeer.RetrieveAll().Select(item => new UIPageSimpleTable.Entry(item.Title(), () =>
		{
			OnCategoryCellClick(item);
		})).ToList();

		entries.Add(new UIPageSimpleTable.Entry(Localization.Get("DIC_HELP_MENU_INQUIRY"), () =>
		{
			OnContactClick();
		}));

		entries.Add(new UIPageSimpleTable.Entry(Localization.Get("DIC_HELP_MENU_INQUIRY_FOR_PARENT"), () =>
		{
			OnContactForParentClick();
		}));

		return entries;
	}

	/// <summary>
	/// Returns null for any event that isn't a UrlPageEvent, for a "category" value that does not
	/// parse as ulong (for example "abc"), or for an id with no record; "category=3" with record 3
	/// present returns that record.
	/// </summary>
	private HelpCategories CheckPageEvent(IPageEvent pageEvent)
	{
		var urlEvent = pageEvent as UrlPageEvent;
		if (urlEvent == null)
		{
			return null;
		}

		ulong categoryId;
		if (!ulong.TryParse(urlEvent.GetQueryValueForKey("category"), out categoryId))
		{
			return null;
		}

		var category = BaseHelpCategoriesPeer.RetrieveByPK(categoryId);
		if (category == null)
		{
			return null;
		}

		return category;
	}

	public override void OnDeactive(System.Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		Main.Res.DestroyUI(RES_KEY_UI, true);
	}

	/// <summary>
	/// HelpSubCtrl throws unless it receives this PageEvent, so the title and the help list
	/// (HelpsOrderById) always travel together.
	/// </summary>
	void OnCategoryCellClick(HelpCategories helpCategories)
	{
		var helps = helpCategories.HelpsOrderById;

		Main.ChangePage<HelpSubCtrl>(new HelpSubCtrl.PageEvent(helpCategories.Title(), helps));
	}

	void OnContactClick()
	{
		// The player code and the application version fill the placeholders of the URL.CONTACT
		// format string, in that order.
		Application.OpenURL(string.Format(URL.CONTACT, Main.Model.User.PlayerCode, StylishVersion.APPLICATION_VERSION));
	}

	void OnContactForParentClick()
	{
		Application.OpenURL(URL.CONTACT_FOR_PARENT);
	}

	// タイトル等の変更
	void SetupHeaderAndFooter()
	{
		Main.Pages.HomeCtrl.SetupHeaderFooter
			(
				showHeader: true,
				showFooter: true,
				showBack: true,
				UNUSE: false,
				titleOrNull: new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_HELP")),
				backButtonToPage: "menu",
				backButtonArgs: null,
				upperRightArea: null
			);
	}
}
