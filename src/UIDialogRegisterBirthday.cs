/*
 * Lets the player pick a birth year and month from two pickers, updating an age label after each
 * drag. OK passes the chosen values and age to the confirm callback along with a continuation.
 * Only when that continuation receives true does the dialog close and hand the year and month to
 * the finish callback. The Android back key is ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogRegisterBirthday : UIDialogBase
{
    private const string RES_PATH = "PageShop/UIDialogRegisterBirthday";

    /// <summary>
    /// Years offered run from currentYear minus this value up to currentYear, so 100 gives 101
    /// entries.
    /// </summary>
    private int YEAR_RANGE = 100;
    private int DEFAULT_AGE = 20;
    private int DEFAULT_MONTH = 6;

    /// <summary>
    /// These lists parallel the picker entries, so a picker's SelectedIndex maps back to its
    /// number.
    /// </summary>
    private List<int> yearList = new List<int>();
    private List<int> monthList = new List<int>();

    [SerializeField]
    UILabel ageLabel;
    [SerializeField]
    UIPicker yearPicker;
    [SerializeField]
    UIPicker monthPicker;

    private int currentYear;
    private int currentMonth;

    private Action<int, int, int, Action<bool>> confirmCallback;
    private Action<int, int> finishCallback;

    public static void Show(ResMng res, int currentYear, int currentMonth, Camera dialogCamera,
            Action<int, int, int, Action<bool>> confirmCallback, Action<int, int> finishCallback)
    {
        var dialog = UIDialogRegisterBirthday.Create(res);
        dialog.Setup(currentYear, currentMonth, dialogCamera, confirmCallback, finishCallback);
    }

    public static UIDialogRegisterBirthday Create(ResMng res)
    {
        var prefab = Resources.Load(RES_PATH);
        return res.CreateDialog(prefab).GetComponent<UIDialogRegisterBirthday>();
    }

    public void Setup(int currentYear, int currentMonth, Camera dialogCamera,
        Action<int, int, int, Action<bool>> confirmCallback, Action<int, int> finishCallback)
    {
        this.currentYear = currentYear;
        this.currentMonth = currentMonth;
        this.confirmCallback = confirmCallback;
        this.finishCallback = finishCallback;

        var yearStrList = new List<string>();
        // Index i holds currentYear - 100 + i, so the default index 100 - 20 = 80 preselects
        // currentYear - 20.
        for (int year = currentYear - YEAR_RANGE; year <= currentYear; year++)
        {
            yearList.Add(year);
            yearStrList.Add(year.ToString());
        }

        var monthStrList = new List<string>();
        for (int month = 1; month <= 12; month++)
        {
            monthList.Add(month);
            monthStrList.Add(month.ToString());
        }

        yearPicker.Setup(yearStrList.ToArray(), YEAR_RANGE - DEFAULT_AGE, dialogCamera, OnPickerDragEnd);
        // A month's index is its value minus one, so the default 6 selects index 5, June.
        monthPicker.Setup(monthStrList.ToArray(), DEFAULT_MONTH - 1, dialogCamera, OnPickerDragEnd);

        UpdateAgeLabel();
    }

    public void OnOkClick()
    {
        int year = yearList[yearPicker.SelectedIndex];
        int month = monthList[monthPicker.SelectedIndex];
        // A false answer leaves this dialog open so the player can pick again.
        var confirmed = new Action<bool>(isOk =>
        {
            if (isOk)
            {
                Destroy(gameObject);
                finishCallback(year, month);
            }
        });

        confirmCallback(year, month, CalcAge(), confirmed);
    }

    private void OnPickerDragEnd()
    {
        UpdateAgeLabel();
    }

    private int CalcAge()
    {
        int age = U.CalcAge(currentYear, currentMonth, yearList[yearPicker.SelectedIndex], monthList[monthPicker.SelectedIndex]);
        return age;
    }

    private void UpdateAgeLabel()
    {
        int age = CalcAge();
        this.ageLabel.text = Localization.Format("DIC_AGE_FORMAT1", age);
    }

    protected override void OnAndroidBackClick()
    {
    }
}
