/*
 * Lists the helps of one category and opens a description dialog for the help that is tapped.
 * OnActive requires the HelpSubCtrl.PageEvent built by HelpCtrl, puts the category title in the
 * header, and builds the table in the resource load callback before unlocking the page. The back
 * button returns to "help", and OnDeactive destroys the UI.
 */
using StylishRPG;
using System.Linq;

public class HelpSubCtrl : BasePageCtrl
{
	const string RES_KEY_UI = "ui_help_sub";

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

		var helpSubPageEvent = pageEvent as HelpSubCtrl.PageEvent;
		// The throw comes before the header setup and the load, so a wrong event leaves the page
		// locked and empty.
		if (helpSubPageEvent == null)
		{
			throw new System.InvalidOperationException("HelpSubCtrl.PageEvent が渡されずに HelpSubCtrl が開かれた!");
		}

		SetupHeaderAndFooter(helpSubPageEvent.Title);

		Main.Res.Load(items, () =>
		{
			// This is a deferred LINQ query: Entry objects are created only when it is enumerated,
			// and each enumeration creates new ones.
			var entries = from help in helpSubPageEvent.Helps
						  select new UIPageSimpleTable.Entry(help.Title(), () =>
						  {
							  OnHelpCellClick(help);
						  });

			// UI
			ui = Main.Res.CreateUI(RES_KEY_UI, fullScreenContent: false).GetComponent<UIPageSimpleTable>();
			ui.Setup(entries);

			Main.PageUnlock();
		});
	}

	public override void OnDeactive(System.Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		Main.Res.DestroyUI(RES_KEY_UI, true);
	}

	void OnHelpCellClick(Helps help)
	{
		var view = UIDialogHelpDescription.Create(Main.Res);
		// Each tap creates a new dialog, and its close callback does nothing.
		view.Set(help, () => { });
	}

	// タイトル等の変更
	void SetupHeaderAndFooter(string categoryTitle)
	{
		Main.Pages.HomeCtrl.SetupHeaderFooter
			(
				showHeader: true,
				showFooter: true,
				showBack: true,
				UNUSE: false,
				titleOrNull: new HomeCtrl.TitleSetting(categoryTitle),
				backButtonToPage: "help",
				backButtonArgs: null,
				upperRightArea: null
			);
	}

	/// <summary>
	/// Carries the category title and its help list from HelpCtrl; the setters are private, so both
	/// values are fixed at construction.
	/// </summary>
	public class PageEvent : IPageEvent
	{
		public PageEvent(string title, System.Collections.Generic.List<Helps> helps)
		{
			Title = title;
			Helps = helps;
		}

		public string Title { get; private set; }
		public System.Collections.Generic.List<Helps> Helps { get; private set; }
	}
}
