/*
 * Runs the bottom navigation bar: a tab button array whose order matches FooterSpriteType, plus a
 * separate back button. ChangeActive hides the back button and looks up the tab for the new page
 * controller type. One frame later, it swaps each button's normal sprite so only that tab shows
 * its selected variant, and unmapped pages select no tab. SetVisible toggles the bar and the back
 * button independently. The multi tab's lock sprite and label show whenever the multi button is
 * flagged disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPageFooter : MonoBehaviour
{
    /// <summary>
    /// Member order matters: each value is an index into buttons, and its name forms the sprite
    /// name, so enhance gives "common_footer_enhance".
    /// </summary>
    private enum FooterSpriteType
    {
        mypage,
        party,
        enhance,
        multi,
        gacha,
        menu,
    }

    private enum SelectTabIndex
    {
        /// <summary>
        /// -1 never equals a button index, so every button gets its plain sprite.
        /// </summary>
        NoSelect = -1,

        // フッターと対応するindex
        Home = (int)FooterSpriteType.mypage,
        Party = (int)FooterSpriteType.party,
        Enhance = (int)FooterSpriteType.enhance,
        Multi = (int)FooterSpriteType.multi,
        Gacha = (int)FooterSpriteType.gacha,
        Menu = (int)FooterSpriteType.menu
    }

    private const string FOOTER_SPRITE_NAME = "common_footer_{0}";
    private const string FOOTER_SPRITE_NAME_SUFFIX = "_select";

    private EventButton backEvent;
    private UIWidget widget;

    [SerializeField]
    private UIButton[] buttons;
    
    [SerializeField]
    private UIButton backButton;
    [SerializeField]
    private UISprite multiQuestLockSprite;
    [SerializeField]
    private UILabel multiQuestLockLabel;

    /// <summary>
    /// Page types missing from this map leave no tab selected.
    /// </summary>
    private static readonly Dictionary<System.Type, SelectTabIndex> selectTabIndexForPageType =
        new Dictionary<System.Type, SelectTabIndex>
        {
            { typeof(HomeCtrl), SelectTabIndex.Home },
            { typeof(MissionCtrl), SelectTabIndex.Home },
            { typeof(QuestCtrl), SelectTabIndex.Home },
            { typeof(SoloPartySelectCtrl), SelectTabIndex.Home},
            
            { typeof(PartyCtrl), SelectTabIndex.Party },
            { typeof(EquipmentCtrl), SelectTabIndex.Party },
            { typeof(OptionalEquipmentCtrl), SelectTabIndex.Party },
            { typeof(PartyCharacterListCtrl), SelectTabIndex.Party },
            
            { typeof(EnhanceTopCtrl), SelectTabIndex.Enhance },
            { typeof(CharacterEnhanceListCtrl), SelectTabIndex.Enhance },
            { typeof(CharacterEnhanceCtrl), SelectTabIndex.Enhance },
            { typeof(CharacterEvolutionListCtrl), SelectTabIndex.Enhance },
            { typeof(CharacterEvolutionCtrl), SelectTabIndex.Enhance },
            { typeof(EquipmentEnhanceListCtrl), SelectTabIndex.Enhance },
            { typeof(EquipmentEnhanceCtrl), SelectTabIndex.Enhance },
            { typeof(EquipmentEvolutionListCtrl), SelectTabIndex.Enhance },
            { typeof(EquipmentEvolutionCtrl), SelectTabIndex.Enhance },
            { typeof(SellEquipmentsCtrl), SelectTabIndex.Enhance },
            { typeof(ItemEvolutionListCtrl), SelectTabIndex.Enhance },
            
            { typeof(MultiRoomTypeSelectCtrl), SelectTabIndex.Multi },
            { typeof(MultiQuestListCtrl), SelectTabIndex.Multi },
            { typeof(MultiRoomSearchCtrl), SelectTabIndex.Multi },
            { typeof(MultiRoomCreateCtrl), SelectTabIndex.Multi },
            { typeof(MultiRoomLobbyCtrl), SelectTabIndex.Multi },
            { typeof(MultiPartySelectCtrl), SelectTabIndex.Multi },
            
            { typeof(GachaCtrl), SelectTabIndex.Gacha },
            
            { typeof(MenuCtrl), SelectTabIndex.Menu },
        };

    public int Width { get { return widget.width; } }
    public bool IsBackVisible { get; private set; }

    /// <summary>
    /// Relies on buttons being laid out in FooterSpriteType order.
    /// </summary>
    public UIButton MultiButton { get { return buttons[(int)FooterSpriteType.multi]; } }

    /// <summary>
    /// Write-only: true hides the lock overlay and false shows it, while the button itself is left
    /// untouched.
    /// </summary>
    public bool IsEnableMultiButton
    {
        set
        {
            this.multiQuestLockSprite.gameObject.SetActive( ! value );
            this.multiQuestLockLabel.gameObject.SetActive( ! value );
        }
    }

    private void Awake()
    {
        backEvent = backButton.GetComponent<EventButton>();
        // Width reads this widget, so it is valid only after Awake.
        widget = GetComponent<UIWidget>();
    }

    public void SetBackEvent(string[] args)
    {
        backEvent.SetArgs(args);
    }

    public void ClickBackButton()
    {
        backEvent.OnClick();
    }

    /// <summary>
    /// With footer on, the bar is shown and back follows the flag. With both off, the bar is
    /// hidden. With footer off and back on, the bar's active state is left as is and only back is
    /// shown. IsBackVisible records back in every case.
    /// </summary>
    public void SetVisible(bool footer, bool back)
    {
        if (footer)
        {
            gameObject.SetActive(true);
            backButton.gameObject.SetActive(back);
        }
        else
        {
            if (!back)
            {
                gameObject.SetActive(false);
            }
            backButton.gameObject.SetActive(back);
        }

        IsBackVisible = back;
    }

    public void ChangeActive(System.Type newCtrl)
    {
        // The back button is hidden on every page change, even when the bar is inactive.
        backButton.gameObject.SetActive(false);

        // A coroutine cannot start on an inactive object, so an inactive bar keeps its previous
        // tab sprites.
        if (!gameObject.activeSelf)
        {
            return;
        }

        SelectTabIndex selectIndex;
        if (selectTabIndexForPageType.TryGetValue(newCtrl, out selectIndex)) 
        {
            StartCoroutine(SetSelect(selectIndex));
        }
        else
        {
            StartCoroutine(SetSelect(SelectTabIndex.NoSelect));
        }
    }

    private IEnumerator SetSelect(SelectTabIndex selectIndex)
    {
        // Sprites change one frame after ChangeActive, not immediately.
        yield return null;

        var index = (int)selectIndex;

        for (var i = 0; i < buttons.Length; ++i)
        {
            if (i == index)
            {
                // Example: Enhance (2) sets buttons[2] to "common_footer_enhance_select", and
                // every other button gets its plain name.
                buttons[i].normalSprite = string.Format(FOOTER_SPRITE_NAME, (FooterSpriteType)i) + FOOTER_SPRITE_NAME_SUFFIX;
            }
            else
            {
                buttons[i].normalSprite = string.Format(FOOTER_SPRITE_NAME, (FooterSpriteType)i);
            }
        }
    }
}
