/*
 * Turns errors into modal UIDialog dialogs. Error-type dialogs restart the application on close
 * unless a callback is given, while warnings close without further action by default. API failures
 * go through HandleCommonApiError, which either handles a code itself and returns a
 * ProcessedError, maps the code to a Warning from the static table, or returns null.
 * ShowError(Error) and ShowCommonApiError then show a warning, do nothing more for a
 * ProcessedError, or fall back to a generic error dialog. RestartAndShowError does not open a
 * dialog here; it passes the contents to TitleCtrl and then restarts.
 */
using System;
using System.Collections.Generic;
using Stylish;
using UnityEngine;

public class ErrorCtrl : BasePageCtrl
{
	/// <summary>
	/// The localized texts are fetched once, when the class is first initialized, so they stay in
	/// whatever language Localization had at that moment.
	/// </summary>
	private static readonly Dictionary<ErrorCode, string> WarningMessagesForErrorCode = new Dictionary<ErrorCode, string>
	{
		{
			ErrorCode.AlreadyClanJoined, 
			Localization.Get("DIC_ERROR_CODE_MESSAGE_ALREADY_CLAN_JOINED")
		}, 
		{
			ErrorCode.ClanMemberIsFull, 
			Localization.Get("DIC_ERROR_CODE_MESSAGE_CLAN_MEMBER_IS_FULL")
		}, 
		{
			ErrorCode.RequirementTotalPowerIsNotSatisfy, 
			Localization.Get("DIC_ERROR_CODE_MESSAGE_REQUIREMENT_TOTAL_POWER_IS_NOT_SATISFY")
		}, 
		{
			ErrorCode.EventRestrictionException, 
			Localization.Get("DIC_ERROR_CODE_MESSAGE_EVENT_RESTRICTION_EXCEPTION")
		}, 
		{
			ErrorCode.NotExistedClanException, 
			Localization.Get("DIC_ERROR_CODE_MESSAGE_NOT_EXISTED_CLAN_EXCEPTION")
		}, 
		{
			ErrorCode.NotClanMember, 
			Localization.Get("DIC_ERROR_CODE_MESSAGE_NOT_CLAN_MEMBER")
		}, 
		{
			ErrorCode.NotSendClanJoinRequest, 
			Localization.Get("DIC_ERROR_CODE_MESSAGE_NOT_SEND_CLAN_JOIN_REQUEST")
		}
	};

	/// <summary>
	/// Null fields mean "use the default" in Call. A null title or message falls back to localized
	/// text, and a null or empty button keeps the dialog's own label.
	/// </summary>
	[Serializable]
	public struct ErrorContents
	{
		public string Title { get; private set; }

		public string Message { get; private set; }

		public string Button { get; private set; }

		public ErrorContents(string title = null, string message = null, string button = null)
		{
			Title = title;
			Message = message;
			Button = button;
		}
	}

	private bool IgnoreException(string logString, string stackTrace)
	{
		return logString.Contains("AndroidJavaException") && logString.Contains("Can't start async operation (consume) because another async operation(consume) is in progress");
	}

	private void Awake()
	{
	}

	public void ShowError(string title = null, string message = null, string button = null, Action onCloseCallback = null)
	{
		ErrorContents contents = new ErrorContents(title, message, button);
		Call(ErrorType.Error, contents, onCloseCallback);
	}

	public void ShowWarning(string title = null, string message = null, string button = null, Action onCloseCallback = null)
	{
		ErrorContents contents = new ErrorContents(title, message, button);
		Call(ErrorType.Warning, contents, onCloseCallback);
	}

	/// <summary>
	/// Arguments are positional: args[0] is the title, args[1] the message and args[2] the button
	/// label, and any missing one becomes null. For example, Call(ErrorType.Error, "T") shows title
	/// "T" with the common message, and since no close callback is passed, closing it restarts the
	/// application.
	/// </summary>
	public void Call(ErrorType errorType, params string[] args)
	{
		string title = ((0 >= args.Length) ? null : args[0]);
		string message = ((1 >= args.Length) ? null : args[1]);
		string button = ((2 >= args.Length) ? null : args[2]);
		ErrorContents contents = new ErrorContents(title, message, button);
		Call(errorType, contents);
	}

	public void Call(ErrorType errorType, ErrorContents contents, Action onCloseCallback = null)
	{
		switch (errorType)
		{
		case ErrorType.Error:
		{
			// Without a callback, an error dialog restarts the application when it is closed.
			Action onClose = onCloseCallback ?? new Action(Main.RestartApplication);
			UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
			if (!string.IsNullOrEmpty(contents.Button))
			{
				dialog.SetButtonLabel(UIDialog.ButtonType.Positive, contents.Button);
			}
			string title = contents.Title ?? Localization.Get("DIC_ERROR_DIALOG_TITLE_ERROR");
			string message = contents.Message ?? Localization.Get("DIC_ERROR_DIALOG_MESSAGE_COMMON");
			dialog.Setup(title, message, delegate
			{
				onClose();
			});
			break;
		}
		case ErrorType.Warning:
		{
			// Warnings default to a close action that does nothing, so the application keeps
			// running.
			Action onClose = onCloseCallback ?? ((Action)delegate
			{
			});
			UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
			if (!string.IsNullOrEmpty(contents.Button))
			{
				dialog.SetButtonLabel(UIDialog.ButtonType.Positive, contents.Button);
			}
			string title = contents.Title ?? Localization.Get("DIC_ERROR_DIALOG_TITLE_ERROR");
			// Warnings fall back to a different default message key than errors, though both use
			// the error title.
			string message = contents.Message ?? Localization.Get("DIC_ERROR_DIALOG_MESSAGE_ERROR");
			dialog.Setup(title, message, delegate
			{
				onClose();
			});
			break;
		}
		}
	}

	public void ShowCommonErrorDialog(string errorDetail = null, Action onClose = null)
	{
		UIDialog uIDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
		// string.Format turns a null errorDetail into an empty string, so the common message is
		// followed by a bare newline.
		uIDialog.Setup(Localization.Get("DIC_ERROR_DIALOG_TITLE_ERROR"), string.Format("{0}\n{1}", Localization.Get("DIC_ERROR_DIALOG_MESSAGE_ERROR"), errorDetail), delegate
		{
			if (onClose != null)
			{
				onClose();
			}
		});
	}

	public void ShowNetworkErrorDialog(string reasonForDebug)
	{
		string text = string.Empty;
		RestartAndShowError(Localization.Get("DIC_NETWORK_ERROR_DIALOG_TITLE"), Localization.Get("DIC_NETWORK_ERROR_DIALOG_MESSAGE") + text);
	}

	public void ShowMaintenanceDialog()
	{
		// Every button restarts the application; the Positive button first opens the maintenance
		// URL.
		UIDialogMaintenance.Create(Main.Res, delegate(UIDialog.ButtonType buttonType)
		{
			if (buttonType == UIDialog.ButtonType.Positive)
			{
				Application.OpenURL(StylishRPG.URL.MAINTENANCE);
			}
			Main.RestartApplication();
		});
	}

	public void ShowEquipInventoryFullDialog()
	{
		string title = Localization.Get("DIC_ERROR_DIALOG_TITLE_INVENTORY_FULL");
		string message = Localization.Get("DIC_ERROR_DIALOG_MESSAGE_INVENTORY_FULL");
		UIDialog uIDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Three);
		// Three-button dialog. Negative opens UIDialogIncreaseInventoryCount with the purchased
		// coin, the equipment count without the bare hand and the current limit. Etc changes to
		// the enhancement page, and Positive changes to the sell page.
		uIDialog.Setup(title, message, delegate(UIDialog.ButtonType buttonType)
		{
			switch (buttonType)
			{
			case UIDialog.ButtonType.Negative:
				UIDialogIncreaseInventoryCount.Show(Main.Res, Main.Model.User, Main.Model.User.Player.PurchasedCoin(), Main.Model.User.GetEquipmentInventoriesWithoutBareHand().Count, Main.Model.User.Player.EquipmentInventoryLimit);
				break;
			case UIDialog.ButtonType.Etc:
				Main.ChangePage<EquipmentEnhanceListCtrl>();
				break;
			case UIDialog.ButtonType.Positive:
				Main.ChangePage<SellEquipmentsCtrl>();
				break;
			}
		});
		uIDialog.SetButtonLabelL(UIDialog.ButtonType.Negative, "DIC_COMMON_BUTTON_SPREAD");
		uIDialog.SetButtonLabelL(UIDialog.ButtonType.Etc, "DIC_COMMON_BUTTON_EQUIPMENT_ENHANCE");
		uIDialog.SetButtonLabelL(UIDialog.ButtonType.Positive, "DIC_COMMON_BUTTON_EQUIPMENT_SELL");
	}

	private void ShowItemInventoryFullDialog()
	{
		string title = Localization.Get("DIC_ERROR_DIALOG_TITLE_ITEM_INVENTORY_FULL");
		string message = Localization.Get("DIC_ERROR_DIALOG_DESCRIPTION_ITEM_INVENTORY_FULL");
		UIDialog uIDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
		uIDialog.Setup(title, message, delegate
		{
		});
	}

	public void ShowFollowLimitOverDialog()
	{
		UIDialog uIDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
		uIDialog.Setup(Localization.Get("DIC_COMMON_BUTTON_CHECK"), Localization.Get("DIC_FOLLOWS_DIALOG_OVER_LIMIT_MESSAGE"), delegate
		{
		});
	}

	public void ShowUpdateApplicationDialog()
	{
		UIDialog uIDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
		// Closing opens the store URL and then restarts the application.
		uIDialog.Setup(Localization.Get("DIC_UPDATE_DIALOG_TITLE"), Localization.Get("DIC_UPDATE_DIALOG_MESSAGE"), delegate
		{
			Application.OpenURL(StylishRPG.URL.ANDROID_APPLICATION_STORE);
			Main.RestartApplication();
		});
	}

	public void ShowUpdateMasterDataDialog()
	{
		RestartAndShowError(Localization.Get("DIC_UPDATE_DIALOG_TITLE"), Localization.Get("DIC_UPDATE_MASTERDATA_DIALOG_MESSAGE"));
	}

	public void ShowErrorCheckVersionDialog()
	{
		UIDialog uIDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
		uIDialog.Setup(Localization.Get("DIC_UPDATE_DIALOG_TITLE"), Localization.Get("DIC_ERROR_DIALOG_MESSAGE_COMMON"), delegate
		{
			Main.RestartApplication();
		});
	}

	/// <summary>
	/// Nothing is shown directly here: the contents are handed to TitleCtrl.SetErrorDialog before
	/// the restart.
	/// </summary>
	public void RestartAndShowError(string title = null, string message = null, string button = null)
	{
		TitleCtrl.SetErrorDialog(new ErrorContents(title, message, button));
		Main.RestartApplication();
	}

	public void ShowRoomJoinErrorDialog(ErrorCode errorCode, Action onCloseCallback)
	{
		string message = null;
		switch (errorCode)
		{
		case ErrorCode.RoomIsFull:
			message = Localization.Get("DIC_MULTI_ERROR_DIALOG_JOIN_ROOM_FULL_HOUSE_MESSAGE");
			break;
		case ErrorCode.RoomIsInBattle:
			message = Localization.Get("DIC_MULTI_ERROR_DIALOG_JOIN_ROOM_ALREADY_STARTING_BATTLE_MESSAGE");
			break;
		case ErrorCode.RoomIsClosed:
			message = Localization.Get("DIC_MULTI_ERROR_DIALOG_JOIN_ROOM_ALREADY_FINISHED_BATTLE_MESSAGE");
			break;
		case ErrorCode.NotEnoughTotalPowerForJoinQuest:
			message = Localization.Get("DIC_MULTI_ERROR_DIALOG_JOIN_ROOM_THAN_NEED_TOTAL_POWER_MESSAGE");
			break;
		case ErrorCode.NotPlayableEventQuest:
			message = Localization.Get("DIC_MULTI_ERROR_DIALOG_JOIN_ROOM_HELD_OUT_OF_PERIOD_MESSAGE");
			break;
		case ErrorCode.RoomIsExpired:
			message = Localization.Get("DIC_MULTI_ERROR_DIALOG_JOIN_ROOM_EXPIRE_MESSAGE");
			break;
		default:
			// Codes not listed above append the error code's enum name in parentheses to the
			// generic join message.
			message = Localization.Get("DIC_MULTI_ERROR_DIALOG_JOIN_ROOM_MESSAGE") + "(" + errorCode + ")";
			break;
		}
		// This is sent as a Warning, so a null onCloseCallback just closes the dialog instead of
		// restarting.
		Call(ErrorType.Warning, new ErrorContents(Localization.Get("DIC_MULTI_ERROR_DIALOG_JOIN_ROOM_TITLE"), message), onCloseCallback);
	}

	public void OnAuthenticationError()
	{
		RestartAndShowError(Localization.Get("DIC_AUTHENTICATION_ERROR_DIALOG_TITLE"), Localization.Get("DIC_AUTHENTICATION_ERROR_DIALOG_MESSAGE"));
	}

	private void HandleEquipmentInventoryFullApiError()
	{
		// If the local model already reports a full inventory, the dialog opens at once. Otherwise
		// the player is synced first, with a progress dialog, and the inventory dialog opens after
		// the sync succeeds.
		if (Main.Model.User.IsEquipInventoryFull())
		{
			ShowEquipInventoryFullDialog();
			return;
		}
		UIDialogProcess.Create(Main.Res);
		Main.Model.User.StartPlayersSelfSync(delegate
		{
			UIDialogProcess.Delete();
			ShowEquipInventoryFullDialog();
		}, null, delegate(bool isAppHandleError, Exception exception)
		{
			// The progress dialog is removed on failure too. The network error dialog appears only
			// when isAppHandleError is false.
			UIDialogProcess.Delete();
			if (!isAppHandleError)
			{
				ShowNetworkErrorDialog("StartPlayersSelfSync でエラー");
			}
		});
	}

	public void CommonErrorHandler(bool isAppHandleError)
	{
		// Removes any progress dialog first. When isAppHandleError is false, ShowError() opens the
		// default error dialog, which restarts the application on close.
		UIDialogProcess.Delete();
		if (!isAppHandleError)
		{
			ShowError();
		}
	}

	private void ShowErrorOrWarningDialog(Error error, Action onCloseWarning = null)
	{
		string title = null;
		string message = null;
		// Only a Warning supplies a title and message; any other Error, including null, gets the
		// default texts.
		Warning warning = error as Warning;
		if (warning != null)
		{
			title = warning.Title;
			message = warning.Message;
		}
		// A Warning is shown as a warning only when a close callback is given. Without one it
		// becomes an error dialog, and closing that restarts the application.
		if (onCloseWarning != null && warning != null)
		{
			Action onCloseCallback = onCloseWarning;
			ShowWarning(title, message, null, onCloseCallback);
		}
		else
		{
			ShowError(title, message);
		}
	}

	public void ShowError(Error error, Action onCloseWarning = null)
	{
		if (!ShowCommonApiError(error, onCloseWarning))
		{
			ShowErrorOrWarningDialog(error, onCloseWarning);
		}
	}

	public bool ShowCommonApiError(Error error, Action onCloseWarning = null)
	{
		// Returns true when the caller needs no further dialog: a Warning is shown here, and a
		// ProcessedError was already handled. Anything else, including null, returns false, and
		// ShowError(Error) then shows a generic error dialog.
		bool isProcessed = error is ProcessedError;
		if (error is Warning)
		{
			ShowErrorOrWarningDialog(error, onCloseWarning);
			return true;
		}
		return isProcessed;
	}

	public Error HandleCommonApiError(ApiManager.ErrorCodeError error)
	{
		// Inventory-full, item-stock-max and banned-player codes are handled here and returned as
		// ProcessedError. Other codes become a Warning only when listed in
		// WarningMessagesForErrorCode; null means the caller must handle the code itself.
		switch (error.Code)
		{
		case ErrorCode.EquipmentInventoryFull:
			HandleEquipmentInventoryFullApiError();
			return new ProcessedError();
		case ErrorCode.StockItemCountMax:
			ShowItemInventoryFullDialog();
			return new ProcessedError();
		case ErrorCode.BannedPlayer:
			RestartAndShowError(Localization.Get("DIC_BANNED_PLAYER_DIALOG_TITLE"), Localization.Get("DIC_BANNED_PLAYER_DIALOG_MESSAGE"));
			return new ProcessedError();
		default:
			if (WarningMessagesForErrorCode.TryGetValue(error.Code, out var value))
			{
				return new Warning(value, error.DebugMessage);
			}
			return null;
		}
	}
}
