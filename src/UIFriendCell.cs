/*
 * Shows one friend row: name, rank, total power, follow markers, last login and a character
 * thumbnail cell. Clicks, follow presses and long presses on the thumbnail go to the caller's
 * callbacks with the stored friend. Awake clones the character cell into the placeholder and hides
 * the row; Setup fills every widget and makes the row visible, so Setup relies on Awake having
 * run.
 */
using System;
using UnityEngine;

public class UIFriendCell : MonoBehaviour
{
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel rankLabel;
    [SerializeField] private UILabel lastLoginTimeTitle;
	[SerializeField] private UILabel lastLoginTimeLabel;
	[SerializeField] private UILabel totalPowerLabel;
	[SerializeField] private UISprite mutualFollowSprite;
	[SerializeField] private UISprite followSprite;
    [SerializeField] private GameObject followButtonObj;
    [SerializeField] private UnityEngine.Transform thumbnailPlaceholder;
	[SerializeField] private UICharacterCell charaBaseCell;
	/// <summary>
	/// Clone of charaBaseCell, created once in Awake and reused by every Setup.
	/// </summary>
	private UICharacterCell charaCell;
	private FriendListInfo friend;
	private Action<FriendListInfo> onClickCell;
	private Action<FriendListInfo> onLongPressCharacter;
	private Action<FriendListInfo> onClickFollow;

    private void Awake()
	{
		charaCell = U.Instantiate(charaBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UICharacterCell>();
        gameObject.SetActive(false);
	}

	public void Setup(
		FriendListInfo friend,
		Action<FriendListInfo> onClickCell,
		Action<FriendListInfo> onLongPressCharacter,
		Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler,
		bool showFollowLable = false,
		bool showMutualFollowLable = false,
		Action<FriendListInfo> onClickFollow = null,
		string lastLogin = null,
        bool showOwnerIcon = false)
	{
		// friend must be non-null, because its fields are read directly below.
		this.friend = friend;	
		this.onClickCell = onClickCell;
		this.onLongPressCharacter = onLongPressCharacter;
		this.nameLabel.text = friend.name;
		this.rankLabel.text = Localization.Format("DIC_COMMON_STATUS_RANK_FORMAT1", friend.rank);
		this.totalPowerLabel.text = friend.totalPower.ToString();
		this.followSprite.gameObject.SetActive(showFollowLable);
		this.mutualFollowSprite.gameObject.SetActive(showMutualFollowLable);
		// The follow button appears only when a follow handler is passed; the null default hides
		// it.
		this.followButtonObj.SetActive(onClickFollow != null);
		this.onClickFollow = onClickFollow;
        // With no last-login text the title is blanked too, so the row shows neither.
        this.lastLoginTimeTitle.text = String.IsNullOrEmpty(lastLogin) ? String.Empty : Localization.Get("DIC_LAST_LOGIN_TITLE");
        this.lastLoginTimeLabel.text = lastLogin;
		charaCell.gameObject.SetActive(true);
        charaCell.Setup(friend.leaderCharacterId, friend.elementType, friend.rarity, charaThumbnailLoadHandler);
		charaCell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", friend.level));
		// Long presses on the thumbnail are reported as the friend, not as the character cell.
		charaCell.onLongPress = OnLongPressCharacterCell;
		charaCell.ShowOwnerIcon(showOwnerIcon);
        this.gameObject.SetActive(true);
	}

    public void OnClick()
    {
        if (this.onClickCell != null)
        {
            this.onClickCell(this.friend);
        }
	}

	public void OnFollowButtonClick ()
	{
		if (this.onClickFollow != null) {
			this.onClickFollow (friend);
		}
	}

    private void OnLongPressCharacterCell(UICharacterCell cell)
	{
        if (this.onLongPressCharacter != null) {
            this.onLongPressCharacter(this.friend);
        }
	}
}
