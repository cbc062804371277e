/*
 * Shows a chosen birth year and month with the computed age, then destroys itself. OK reports true
 * to the caller's callback, and Cancel or the Android back key reports false.
 */
using System;
using UnityEngine;

public class UIDialogConfirmBirthday : UIDialogBase
{
    private const string RES_PATH = "PageShop/UIDialogConfirmBirthday";

    [SerializeField]
    UILabel birthdayLabel;
    [SerializeField]
    UILabel ageLabel;

    /// <summary>
    /// Set by Setup. The click handlers call it without a null check, so Setup must run before any
    /// button is pressed.
    /// </summary>
    private Action<bool> finishCallback;

    public static void Show(ResMng res, int birthdayYear, int birthdayMonth, int age, Action<bool> finishCallback)
    {
        var dialog = UIDialogConfirmBirthday.Create(res);
        dialog.Setup(birthdayYear, birthdayMonth, age, finishCallback);
    }

    public static UIDialogConfirmBirthday Create(ResMng res)
    {
        var prefab = Resources.Load(RES_PATH);
        return res.CreateDialog(prefab).GetComponent<UIDialogConfirmBirthday>();
    }

    public void Setup(int birthdayYear, int birthdayMonth, int age, Action<bool> finishCallback)
    {
        this.finishCallback = finishCallback;
        this.birthdayLabel.text = Localization.Format("DIC_CONFIRM_BIRTHDAY_DIALOG_BIRTHDAY_FORMAT2", birthdayYear, birthdayMonth);
        this.ageLabel.text = Localization.Format("DIC_CONFIRM_BIRTHDAY_DIALOG_AGE_FORMAT1", age);
    }

    protected override void OnAndroidBackClick()
    {
        OnCancelClick();
    }

    public void OnOkClick()
    {
        Destroy(gameObject);
        finishCallback(true);
    }

    public void OnCancelClick()
    {
        Destroy(gameObject);
        finishCallback(false);
    }
}
