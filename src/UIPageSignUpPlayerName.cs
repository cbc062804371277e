/*
 * Name entry form with two modes. The one-argument Setup shows only the register button. The
 * overload with a cancel callback and an old name shows OK and Cancel instead and pre-fills the
 * field. Both modes pass the input's current text to the OK callback.
 */
using System;
using UnityEngine;

public class UIPageSignUpPlayerName : MonoBehaviour
{
    Action<string> okHandler;
    Action cancelHandler;
    /// <summary>
    /// The last accepted input, given to the filter as the previous value on each change.
    /// </summary>
    string currentValue = string.Empty;

    [SerializeField]
    UIButton registerButton;

    [SerializeField]
    UIButton okButton;

    [SerializeField]
    UIButton cancelButton;

    [SerializeField]
    UIInput nameInput;

    [SerializeField]
    UILabel titleLabel;

    [SerializeField]
    UILabel buttonLabel;

    void Awake()
    {
        registerButton.onClick.Add(new EventDelegate(OnOKButtonClick));
        okButton.onClick.Add(new EventDelegate(OnOKButtonClick));
        cancelButton.onClick.Add(new EventDelegate(OnCancelButtonClick));

        cancelButton.gameObject.SetActive(false);
        okButton.gameObject.SetActive(false);
    }

    public void Setup(Action<string> okCallback, string title_text)
    {
        titleLabel.text = title_text;
        okHandler = okCallback;
        nameInput.onChange.Add(new EventDelegate(() =>
        {
            // Each change goes through the name filter along with the previous accepted value, and
            // the result becomes the new baseline.
            nameInput.value = UserInputFilter.FilterForName(currentValue, nameInput.value);
            currentValue = nameInput.value;
        }));
    }

    public void Setup(Action<string> okCallback, Action cancelCallback, string title_text, string oldName)
    {
        cancelHandler = cancelCallback;

        cancelButton.gameObject.SetActive(true);
        okButton.gameObject.SetActive(true);
        registerButton.gameObject.SetActive(false);

        nameInput.value = oldName;
        currentValue = nameInput.value;
        // Pre-filling happens before the basic Setup runs, so the change handler's baseline starts
        // as the old name.
        Setup(okCallback, title_text);
    }

    void OnOKButtonClick()
    {
        okHandler(nameInput.value);
    }

    void OnCancelButtonClick()
    {
        // The cancel button is visible only in the two-callback mode, where cancelHandler is set.
        cancelHandler();
    }
}
