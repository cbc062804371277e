/*
 * Header tab for one event chapter's ranking. Setup stores the chapter id, title and click
 * callback, and OnClickButton hands that id back. Selection is just the enabled flag of the
 * selected sprite, which Awake clears.
 */
using System;
using UnityEngine;

public class UIRankingHeaderButton : MonoBehaviour
{
	[SerializeField]
	private UILabel m_titleLabel;

	[SerializeField]
	private UISprite m_backgroundSprite;

	[SerializeField]
	private UISprite m_selectedSprite;

	private Action<ulong> m_onClick;

	public ulong EventChapterID { get; private set; }

	private void Awake()
	{
		this.m_selectedSprite.enabled = false;
	}

	public void Setup(ulong inEventChapterID, string inRankingTitle, Action<ulong> inOnClick)
	{
		this.EventChapterID = inEventChapterID;
		this.m_titleLabel.text = inRankingTitle;
		this.m_onClick = inOnClick;
	}

	public bool Selected
	{
		get
		{
			return this.m_selectedSprite.enabled;
		}
		set
		{
			this.m_selectedSprite.enabled = value;
		}
	}

	public void OnClickButton()
	{
		// A click before Setup, or with a null callback, does nothing.
		if (this.m_onClick != null)
		{
			this.m_onClick(this.EventChapterID);
		}
	}
}
