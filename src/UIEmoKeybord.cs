/*
 * Builds a stamp keyboard. Each category whose asset bundle loads is registered with its sprite
 * atlas and a tab, and selecting a tab fills a fixed set of pre-made pages, eight stamps to a
 * page. Init must run before categories arrive, so the saved category is known when
 * AddStampCategory decides what to select. Update follows whichever page the centering component
 * settles on. The current category and its page are written to PlayerPrefs when switching category
 * and on destroy, and a stamp tap is reported through the Init callback as one number combining
 * category and stamp.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class UIEmoKeybord : MonoBehaviour {
	private const string CURRENT_CATEGORY_SAVE_KEY = "current_category";
	//so page number save key format is "emo_page_number{category_id}".
	private const string PAGE_NUMBER_SAVE_KEY_FORMAT = "emo_page_number{0}";

	[SerializeField]
	private UIPanel keyPanel = null;
	[SerializeField]
	private UITable keyTable = null;
	[SerializeField]
	private UIPageControl pageControl = null;
	[SerializeField]
	private GameObject keyViewPrefab = null;
	[SerializeField]
	private UIEmoCategoryButtonPanel emoCategoryPanel = null;
	[SerializeField]
	private UICenterOnChild centerOnChild = null;

	/// <summary>
	/// Keyed by category ID; holds only categories whose textures and atlas all loaded.
	/// </summary>
	private Dictionary<ulong, Item> stampCategorieDict = new Dictionary<ulong, Item>();
	private List<EmoKeyView> keyViews = new List<EmoKeyView>();
	private List<GameObject> keyViewGOs = new List<GameObject>();

	private const int MAX_STAMP_ITEM_COUNT = 50;
	/// <summary>
	/// Category ID read from PlayerPrefs in Init; 0 when nothing was saved.
	/// </summary>
	private ulong loadedCategorieID = 0;
	private int currentPage = 1;
	/// <summary>
	/// Set per selected category to ceil(stamp count / 8); stays 0 until a category is selected.
	/// </summary>
	private int pageCount = 0;

	private Action<ulong> OnSelectStampDelegate = null;

	public void Init (Action<ulong> OnSelectStampDelegate) {
		this.OnSelectStampDelegate = OnSelectStampDelegate;

		loadedCategorieID = LoadCurrentCategory ();
	}

	public void SetupStampCategories (IEnumerable<StampCategories> stampCategories, UIPageBattleChat.IAssetBundleLoader loader) {
		loader.LoadEmoKeybordAssetBundle (stampCategories, (stampCategory, assetBundle) => {
            // The bundle callback can arrive after this component is destroyed; Unity's overloaded
            // bool check makes it return in that case.
            if (!this) { return; }

			AddStampCategory (stampCategory, assetBundle);
		});

	}

	void AddStampCategory(StampCategories stampCategorie, AssetBundle stmpBundle) {
		// Skipped silently: null input, an ID already added, or a bundle missing either tab
		// texture or the atlas.
		if (stampCategorie == null || stmpBundle == null) {
			return;
		}
		if (stampCategorieDict.ContainsKey (stampCategorie.Id ())) {
			return;
		}

		var tabUnselectTexture = stmpBundle.Load (StampCategories.NORMAL_THUMBNAIL_TEX2D_ASSET_NAME) as Texture2D;
		var tabSelectTexture = stmpBundle.Load (StampCategories.HIGHLIGHT_THUMBNAIL_TEX2D_ASSET_NAME) as Texture2D;

		if (tabUnselectTexture == null || tabSelectTexture == null) {
			return;
		}

		var atlas = stmpBundle.Load (StampCategories.KEYBORD_ITEM_ATLAS_ASSET_NAME, typeof(Unity2dSpriteAtlas)) as Unity2dSpriteAtlas;
		if (atlas == null) {
			return;
		}
		stampCategorieDict.Add (stampCategorie.Id (), new Item (stampCategorie, atlas));
		emoCategoryPanel.AddCategory (stampCategorie.Id (), tabUnselectTexture, tabSelectTexture);

		// Selects the first category to be added, and again any later one matching the saved ID,
		// so the saved category wins once its bundle loads. Selection runs before
		// CurrentCategoryID is updated, so OnSelectCategory saves the page under the previous
		// category.
		if (stampCategorieDict.Count == 1 || stampCategorie.Id () == loadedCategorieID) {
			OnSelectCategory (stampCategorie.Id ());
			emoCategoryPanel.CurrentCategoryID = stampCategorie.Id ();
		}
	}

	void Awake () {
		AllocateKeyViews ();
	}

	void Start() {
		emoCategoryPanel.Setup (OnSelectCategory);
		// CalcSize runs once, 0.1 s later, and keeps the clip centre while fixing its size to 624
		// by 357.
		Invoke ("CalcSize", 0.1f);
	}

	void CalcSize() {
		keyPanel.baseClipRegion = new Vector4(keyPanel.baseClipRegion.x, keyPanel.baseClipRegion.y, 624, 357);
	}

	void OnDestroy () {
		SaveCurrentCategory (emoCategoryPanel.CurrentCategoryID);
		SavePageNumber (emoCategoryPanel.CurrentCategoryID);
	}


	void Update () {
		// IndexOf returns -1 when the centered object is not a page, which gives 0 and is raised
		// to 1; while pageCount is still 0 the upper clamp then lowers it to 0.
		currentPage = keyViewGOs.IndexOf (centerOnChild.centeredObject) + 1;
		if (0 >= currentPage) {
			currentPage = 1;
		} else if (currentPage > pageCount) {
			currentPage = pageCount;
		}
		pageControl.SetCurrentPage (currentPage);
	}




	void AllocateKeyViews () {
		// ceil(50 / 8) = 7 pages, each a 4 by 2 grid sized to the panel view, so cells are a
		// quarter of its width and half its height.
		int viewsCount = Mathf.CeilToInt (MAX_STAMP_ITEM_COUNT / 8f);
		var panelViewSize = keyPanel.GetViewSize ();
		for(int i = 0 ; i < viewsCount; i++) {
			var keyView = U.Instantiate (keyViewPrefab, keyTable.transform).GetComponent<UIWidget> ();
			keyView.width = (int)panelViewSize.x;
			keyView.height = (int)panelViewSize.y;
			var grid = keyView.GetComponent<UIGrid> ();
			grid.cellWidth = panelViewSize.x / 4f;
			grid.cellHeight = panelViewSize.y / 2f;
			grid.Reposition ();
			keyViews.Add (keyView.GetComponent<EmoKeyView>());
			keyViewGOs.Add (keyView.gameObject);
		}
		keyTable.Reposition ();
	}
	

	void OnSelectStamp(int stampNumber) {
		if(OnSelectStampDelegate == null) { return; }
		// The stamp number is padded to three digits after the category ID: category 12 and stamp
		// 5 give "12005", parsed as 12005.
		ulong selectedStampNumber = Convert.ToUInt64 (string.Format ("{0}{1:D3}", emoCategoryPanel.CurrentCategoryID, stampNumber));
		OnSelectStampDelegate (selectedStampNumber);
	}

	int LoadPageNumber(ulong stampCategoryID) {
		return PlayerPrefs.GetInt (string.Format(PAGE_NUMBER_SAVE_KEY_FORMAT, stampCategoryID), 1);
	}
	void SavePageNumber(ulong stampCategoryID) {
		PlayerPrefs.SetInt (string.Format(PAGE_NUMBER_SAVE_KEY_FORMAT, stampCategoryID), currentPage);
	}

	ulong LoadCurrentCategory() {
		// IDs are stored as int, so only IDs within int range round-trip through PlayerPrefs.
		return (ulong)PlayerPrefs.GetInt (CURRENT_CATEGORY_SAVE_KEY, 0);
	}

	void SaveCurrentCategory(ulong stampCategoryID) {
		PlayerPrefs.SetInt (CURRENT_CATEGORY_SAVE_KEY, (int)stampCategoryID);
	}

	void OnSelectCategory(ulong categoryID) {
		Item item;
		if (!stampCategorieDict.TryGetValue (categoryID, out item)) {
			//There is no matched category.
			return;
		}

		//save current page
		SavePageNumber (emoCategoryPanel.CurrentCategoryID);


		// 20 stamps give ceil(2.5) = 3 pages, and pages from index 3 on are hidden.
		pageCount = Mathf.CeilToInt (1f * item.stampCategorie.Count() / 8);

		for (int i = 0; i < keyViews.Count; i++) {
			var keyView = keyViews [i];
			if (pageCount <= i) {
				keyView.gameObject.SetActive (false);
				continue;
			}

			keyView.gameObject.SetActive (true);
			keyView.Setup (i, item.stampCategorie.Count(), OnSelectStamp, item.atlas);
		}
		keyTable.Reposition ();
		pageControl.SetNumberOfPages (pageCount);
		// Restores the page last saved for this category, defaulting to 1, clamped by MovePage.
		MovePage (LoadPageNumber (categoryID));
	}

	void MovePage(int pageNumber) {
		// Clamps to 1..pageCount; with pageCount 0 the result is 0, and the centering index is
		// clamped to the first page.
		if (0 >= pageNumber) {
			pageNumber = 1;
		}
		if (pageNumber > pageCount) {
			pageNumber = pageCount;
		}

		currentPage = pageNumber;
		pageControl.SetCurrentPage (pageNumber);

		if (0 < keyViewGOs.Count) {
			centerOnChild.CenterOn (keyViewGOs [Mathf.Clamp (pageNumber - 1, 0, keyViewGOs.Count - 1)].transform);
		}
	}


	/// <summary>
	/// Pairs a loaded category with the atlas its keys draw from.
	/// </summary>
	private class Item {
		public StampCategories stampCategorie;
		public Unity2dSpriteAtlas atlas;
		public Item(StampCategories stampCategorie, Unity2dSpriteAtlas atlas) {
			this.stampCategorie = stampCategorie;
			this.atlas = atlas;
		}
	}

}
