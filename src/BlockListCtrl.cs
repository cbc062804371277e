/*
 * Base page controller for the block list. On activation it has the model fetch the block list,
 * then loads the page's UI resource, builds the list page from the model's list, runs the subclass
 * hook and unlocks the page. On deactivation it destroys that UI under the same key. Subclasses
 * choose the resource key and may add header or footer setup.
 */
using System;
using UnityEngine;

public abstract class BlockListCtrl : BasePageCtrl {

  protected virtual string RES_KEY_UI {
    get { return "ui_block_list"; }
  }
  private ResMng.Item[] items;

  protected BlockListCtrl() { }

  /// <summary>
  /// The item array is built in Awake rather than in a field initializer, so that the virtual key
  /// resolves to the subclass's override.
  /// </summary>
  void Awake() {
    items = new ResMng.Item[] {
      new ResMng.Item( RES_KEY_UI, "PageBlockList/UIPageBlockListRoot" ),
    };
  }

  public override void OnActive(Type oldCtrl, IPageEvent pageEvent) {
    base.OnActive(oldCtrl, pageEvent);

    // The list is the model's own (Fetch fills it), read once the page's UI is loaded.
    Main.Model.BlockList.Fetch(() => Main.Res.Load(this.items, () => {
      var blockListInfo = Main.Model.BlockList.GetList();
      var pageBlockList = Main.Res.CreateUI(this.RES_KEY_UI).GetComponent<UIPageBlockList>();
      pageBlockList.Setup(blockListInfo, this.OnCellClick, CharaThumbnailLoadHandler);

      this.SetupHomeElement();
      
      Main.PageUnlock(true);
    }));
  }

  public override void OnDeactive(Type newCtrl) {
    base.OnDeactive(newCtrl);

    Main.Res.DestroyUI(this.RES_KEY_UI);
  }

  /// <summary>
  /// Asks for confirmation, titled with the blocked user's name. Only the positive button sends the
  /// unblock request, and a progress dialog stays up until the model's completion callback deletes
  /// it.
  /// </summary>
  void OnCellClick(ulong userID) {
    var target = Main.Model.BlockList.Get(userID);
    UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
    dialog.Setup(target.name, "解除する？", delegate (UIDialog.ButtonType buttonType) {
      if (buttonType == UIDialog.ButtonType.Positive) {
        UIDialogProcess process = UIDialogProcess.Create(Main.Res);
        process.SetMessage("通信中");
        Main.Model.BlockList.Unblock(userID, () => {
          UIDialogProcess.Delete();
        });
      }
    });
  }

  protected virtual void SetupHomeElement() { }
}
