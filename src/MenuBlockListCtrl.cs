/*
 * Block list page opened from the menu: it uses its own UI resource key and sets up the home
 * header and footer with the block list title.
 */
using UnityEngine;

public class MenuBlockListCtrl : BlockListCtrl {
  protected override string RES_KEY_UI {
    get { return "ui_menu_block_list"; }
  }

  protected override void SetupHomeElement() {
    Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, HomeCtrl.TitleSetting.Localize("DIC_HEADER_TITLE_BLOCK_LIST"), "menu_friend_top");
  }
}
