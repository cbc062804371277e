using SRF;
using SRF.Service;
using System;
using System.ComponentModel;
using SRDebugger.Services;
using UnityEngine;

public class SROptions
{
    public event SROptionsPropertyChanged PropertyChanged;

    // Singleton instance of container
    private static readonly SROptions _current = new SROptions();

    // Return instance of container. To use from code use "var options = SROptions.Current;"
    public static SROptions Current
    {
        get { return _current; }
    }

    // PropertyChanged event invocation, called from property setter: OnPropertyChanged("PropertyName").
    public void OnPropertyChanged(string propertyName)
    {
        // Raised only when something is subscribed; the caller supplies the property name.
        if (PropertyChanged != null) PropertyChanged(this, propertyName);
    }

    // Attribute used to set min and max values for doubles and ints. Usage: [NumberRange(0.0, 100.0)]
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;
        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    // Attribute used to set increment for options. Usage: [Increment(0.1)]
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    // Attribute used to set sorting priority for options. Usage: [Sort(102)]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    // Attribute used to set the display name of an option. Usage: [DisplayName("New name")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    private MainCtrl mainCtrl;
    private MainCtrl Main
    {
        get
        {
            // The Unity Object bool conversion is false both for null and for a destroyed object,
            // so a MainCtrl lost with its scene is searched for again. If none exists, null is
            // returned and the search repeats on the next access.
            if (!(bool)mainCtrl)
            {
                mainCtrl = (MainCtrl)UnityEngine.Object.FindObjectOfType(typeof(MainCtrl));
            }

            return mainCtrl;
        }
    }

    private IDebugPanelService DebugPanel
    {
        get
        {
            // Looked up on every access, not cached.
            return SRServiceManager.GetService<IDebugPanelService>();
        }
    }

    // 真ん中のタブを開く
    void OpenConsoleTab()
    {
        DebugPanel.OpenTab(SRDebugger.DefaultTabs.Console);
    }

    // 右のタブを開く
    void OpenOptionsTab()
    {
        DebugPanel.OpenTab(SRDebugger.DefaultTabs.Options);
    }

    /// <summary>
    /// Category groups the methods below in the options tab.
    /// </summary>
    [Category("旧デバッグ画面")]
    public void 旧デバッグ画面を開く()
    {
        // Switches mode first, then hides this panel so it does not stay over the older screen.
        DebugCtrl.ChangeMode(DebugCtrl.DebugMode.Menu);

        // Hide Debug Panel
        SRDebug.Instance.HideDebugPanel();
    }

    [Category("チュートリアル")]
    public void チュートリアル機能制限をすべて解除()
    {
        // The console tab opens first so output during the unlock is in view; switchRightPanel
        // goes back to the options tab.
        OpenConsoleTab();

        // Failure does nothing here, so the console tab stays open.
        Action failedAction = () => { };
        Action switchRightPanel = () => OpenOptionsTab();
        DebugCtrl.TutorialFinish(Main, switchRightPanel, failedAction);
    }

    [Category("チュートリアル")]
    public void チュートリアル終了後の新しいアカウントになる()
    {
        OpenConsoleTab();

        // Progress and error messages are dropped.
        Action<string> progress = (string obj) => { };
        Action<string> err = (string obj) => { };
        // TutorialFinish runs only from success, so only after the new account exists.
        Action success = () =>
        {
            Action failedAction = () => { };
            Action switchRightPanel = () => OpenOptionsTab();
            DebugCtrl.TutorialFinish(Main, switchRightPanel, failedAction);
        };
        DebugCtrl.CreateNewAccountAndSkipTutorialBattle(Main, progress, err, success);
    }
}
