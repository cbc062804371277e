/*
 * Shows announcements as a paged carousel with two banners per page, moved with left and right
 * arrows that wrap around. Setup clears earlier pages, sorts the announcements by priority, clones
 * the hidden page template once per pair and fills each page with cloned banner cells whose
 * textures come through Downloader. It then centers on the first page. The centering component's
 * onCenter callback keeps centerIndex up to date, and the arrow handlers step from that shared
 * index. Setup calls CleanupBanners first, so calling Setup again does not stack up pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIBanner : MonoBehaviour
{
	[SerializeField]
	private UIButton baseBanner;

	[SerializeField]
	private UIGrid baseBannerPage;

	[SerializeField]
	private UIWrapContent bannerPagesContainer;

	[SerializeField]
	private UIGrid bannerPagesGrid;

	[SerializeField]
	private UICenterOnChild centerOnChild;

	[SerializeField]
	private UIButton leftArrowButton;

	[SerializeField]
	private UIButton rightArrowButton;

	private List<UIGrid> bannerPages = new List<UIGrid>();

	/// <summary>
	/// Stays -1 until onCenter first fires. With -1, the right arrow gives Abs(0) % n = 0, the
	/// first page.
	/// </summary>
	private int centerIndex = -1;

	private void Awake()
	{
		baseBanner.gameObject.SetActive(false);
		baseBannerPage.gameObject.SetActive(false);
		// Moves the inactive template under this object, outside bannerPagesContainer where the
		// page clones go.
		baseBannerPage.transform.parent = gameObject.transform;
		leftArrowButton.gameObject.SetActive(false);
		rightArrowButton.gameObject.SetActive(false);

		centerOnChild.onCenter = delegate(GameObject gameObject)
		{
			// IndexOf returns -1 when the centered object is not one of the current pages.
			centerIndex = this.bannerPages.IndexOf(gameObject.GetComponent<UIGrid>());
		};

		leftArrowButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnTapArrowLeft)));
		rightArrowButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnTapArrowRight)));
	}

	public void Setup(
		string static_data_url, AnnouncementsType type, List<Announcements> announcements, Action<Announcements> clickCallback)
	{
		CleanupBanners();

		if (announcements.Count == 0)
		{
			gameObject.SetActive(false);
			return;
		}

		// Sorts the caller's list in place, in ascending Priority() order.
		announcements.Sort((Announcements a, Announcements b) => a.Priority().CompareTo(b.Priority()));

		gameObject.SetActive(true);
		// For example, 5 announcements give CeilToInt(2.5) = 3 pages. The early return above means
		// there is always at least one page here.
		var page_count = Mathf.CeilToInt(announcements.Count / 2.0f);

		if (page_count > 0)
		{
			leftArrowButton.gameObject.SetActive(true);
			rightArrowButton.gameObject.SetActive(true);
		}

		for (var i = 0; i < page_count; i++)
		{
			var bannerPage = U.Instantiate(baseBannerPage.gameObject, bannerPagesContainer.transform).GetComponent<UIGrid>();
			bannerPage.gameObject.name = i.ToString();
			bannerPage.gameObject.SetActive(true);
			bannerPages.Add(bannerPage);
		}

		// With an odd count, the last page holds only one banner.
		if (announcements.Count % 2 != 0)
		{
			bannerPages.Last().hideInactive = false;
		}

		for (var i = 0; i < announcements.Count; i++)
		{
			// Integer halving puts each pair on a shared page, for example i = 3 gives 1.5,
			// truncated to 1, so announcements 2 and 3 share page 1. The i == 0 branch gives the
			// same 0.
			var index = i == 0 ? 0 : (int)(i / 2.0f);
			var bannerPage = this.bannerPages[index];
			var newsCell = U.Instantiate(baseBanner.gameObject, bannerPage.transform).GetComponent<NewsCell>();
			newsCell.gameObject.name = i.ToString();
			newsCell.gameObject.SetActive(true);
			bannerPage.repositionNow = true;

			var announcementsInfo = new AnnouncementsInfo(announcements[i], AnnouncementsBadgeType.None);

			// The cell is filled only when the texture callback runs. A click on it passes the
			// announcement on to clickCallback.
			Downloader.FetchAnnouncementsTexture(
				newsCell.gameObject,
				static_data_url,
				type,
				announcements[i],
				texture => newsCell.Setup(
					announcementsInfo,
					texture,
					selectedAnnouncement => clickCallback.Invoke(selectedAnnouncement)));
		}

		bannerPagesGrid.Reposition();
		// Sorts by the page names "0", "1", … set when the pages were cloned.
		bannerPagesContainer.SortAlphabetically();
		centerOnChild.CenterOn(bannerPages.First().transform);
	}

	/// <summary>
	/// When destoryImmediate is true, pages are destroyed at once with DestroyImmediate. Otherwise
	/// Destroy removes them at the end of the frame, and they are deactivated first so they vanish
	/// straight away.
	/// </summary>
	public void CleanupBanners(bool destoryImmediate = false)
	{
		foreach (var bannerPageGrid in bannerPages)
		{
			bannerPageGrid.gameObject.SetActive(false);
			bannerPagesGrid.RemoveChild(bannerPageGrid.gameObject.transform);

			if (destoryImmediate)
			{
				DestroyImmediate(bannerPageGrid.gameObject);
			}
			else
			{
				Destroy(bannerPageGrid.gameObject);
			}
		}

		bannerPages.Clear();
		leftArrowButton.gameObject.SetActive(false);
		rightArrowButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Adding Count before the second modulo keeps the index non-negative, since C# % keeps the
	/// dividend's sign. With 3 pages and centerIndex 0: (-1 % 3 + 3) % 3 = 2. The arrows are only
	/// active while pages exist, so Count is non-zero here.
	/// </summary>
	public void OnTapArrowLeft()
	{
		// Wraps around, so left on the first page moves to the last page.
		var index = ((centerIndex - 1) % bannerPages.Count + bannerPages.Count) % bannerPages.Count;
		centerOnChild.CenterOn(bannerPages[index].gameObject.transform);
	}

	public void OnTapArrowRight()
	{
		// With 3 pages and centerIndex 2: 3 % 3 = 0, so the right arrow wraps back to the first
		// page.
		var index = Mathf.Abs(centerIndex + 1) % bannerPages.Count;
		centerOnChild.CenterOn(bannerPages[index].gameObject.transform);
	}
}
