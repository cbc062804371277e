/*
 * Drives the download page: it loads and shows the download UI, then runs a chosen list of startup
 * tasks one after another and shows their progress and errors on that UI. Each public start method
 * builds an ordered array of IDownloadTask objects, hooks shared logging, progress and error
 * handlers onto each, and hands them to a TaskRunner. The runner starts the next task only when
 * the current one calls Finish, and drops the rest on Abort. State records where the run is and,
 * together with the taskRunner field, blocks a second run while one is active or after one is
 * done. The UI arrives asynchronously, so a progress update made before it exists is held and
 * replayed once it is built, and one task simply waits for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DownloadCtrl : BasePageCtrl
{
    /// <summary>
    /// Moves Init → Start → (MasterDataSyncing → MasterDataSynced) → Done or Failed; while it is
    /// Done, StartTasksIfNoTask starts nothing.
    /// </summary>
    public DownloadState State { get; private set; }

    private const string RES_KEY_UI = "ui_download";

    private ResMng.Item[] items;
    private UIPageDownload ui;
    /// <summary>
    /// Replayed by OnUiSetuped once the UI component exists; the progress slot holds only the
    /// latest update made before then, since each new one replaces the last.
    /// </summary>
    private Action onUiSetupedForLog;
    private Action onUiSetupedUpdateProgressLabel;

    private TaskRunner taskRunner;
    /// <summary>
    /// Handle of the simulated master-data progress coroutine, kept so StopMstDownloadingProgress
    /// can stop that exact instance; null when none runs.
    /// </summary>
    private IEnumerator mstDownloadingCoroutine;

    /// <summary>
    /// Declares the one UI resource this page needs, so OnActive can load it and later code can
    /// create or destroy it by RES_KEY_UI.
    /// </summary>
    private void Awake()
    {
        State = DownloadState.Init;

        items = new[]
        {
            new ResMng.Item(RES_KEY_UI, "PageDownload/UIPageDownloadRoot"),
        };
    }

    /// <summary>
    /// Called only from the load callback in OnActive, after ui is assigned, so a pending progress
    /// action can now reach the UI.
    /// </summary>
    private void OnUiSetuped()
    {
        if (onUiSetupedForLog != null)
        {
            onUiSetupedForLog();
        }

        if (onUiSetupedUpdateProgressLabel != null)
        {
            onUiSetupedUpdateProgressLabel();
        }
    }

    /// <summary>
    /// Keeps the screen awake for the whole download, then loads the UI asynchronously; ui stays
    /// null until the load callback runs, which is what WaitUiSetup and UpdateProgressLabel test
    /// for.
    /// </summary>
    public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);

        // スリープ防止
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Main.Res.Load(items, () =>
        {
            ui = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPageDownload>();
            ui.SetupLoadingLabel();
            SetupTips();

            Main.SetClearColor(Color.black);
            Main.SetBG(null);
            Main.PageUnlock(false /*force*/);

            OnUiSetuped();
        });
    }

    /// <summary>
    /// Restores the system sleep setting and drops the UI; once ui is cleared, later progress
    /// updates are stored instead of applied.
    /// </summary>
    public override void OnDeactive(Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        ui = null;
        Main.Res.DestroyUI(RES_KEY_UI, true);
    }

    public void WaitUiSetup(Action onFinishSetup)
    {
        StartCoroutine(_WaitUiSetup(onFinishSetup));
    }

    /// <summary>
    /// Polls once per frame until ui is set (Unity's null check also treats a destroyed component
    /// as missing), so a WaitUiSetupTask finishes only after OnActive's load callback has run.
    /// </summary>
    IEnumerator _WaitUiSetup(Action onFinishSetup)
    {
        while (!ui)
        {
            yield return null;
        }

        onFinishSetup();
    }

    /// <param name="onFinish">TaskRunner内のいずれかのタスクが中断、もしくはすでにタスクが実行されている場合にコールしない</param>
    public void StartNormalGameStartTasksIfNoTask(Action onFinish)
    {
        // Order matters: master data first, then the player sync, bundles chosen from player
        // progress, player initialization, a second player sync that is skipped when a player is
        // already loaded, and last a wait so the run never finishes before the UI exists.
        var tasks = new IDownloadTask[]
        {
            CreateSyncMasterDataTask(),
            CreateSyncPlayersSelfTask(),
            CreateDownloadAssetBundleTask(),
            CreatePlayersInitializeTask(),
            CreateReSyncPlayersSelfTask(),
            CreateWaitUiSetupTask(),
        };

        StartTasksIfNoTask(tasks, onFinish);
    }

    public void StartTasksWithoutMasterDataSyncIfNoTask(Action onFinish)
    {
        var tasks = new IDownloadTask[]
        {
            CreateSyncPlayersSelfTask(),
            CreateDownloadAssetBundleTask(),
            CreateWaitUiSetupTask(),
        };

        StartTasksIfNoTask(tasks, onFinish);
    }

    public void StartTutorialTasks(Action onFinish)
    {
        var tasks = new IDownloadTask[]
        {
            CreateSyncMasterDataTask(),
            CreateDownloadTutorialAssetBundleTask(),
            CreateSyncPlayersSelfTask(),
            CreatePlayersInitializeTask(),
        };

        // The runner's finish sets Done, then this overwrites it with MasterDataSynced, so the
        // Done guard in StartTasksIfNoTask does not block a later start; this list has no UI wait,
        // so it can finish before the UI exists.
        StartTasksIfNoTask(tasks, () =>
        {
            State = DownloadState.MasterDataSynced;

            onFinish();
        });
    }

    /// <summary>
    /// Returns without calling onFinish while a runner is active or after a run is done; after a
    /// failure both checks pass, so calling a start method again retries with fresh tasks.
    /// </summary>
    private void StartTasksIfNoTask(IDownloadTask[] tasks, Action onFinish)
    {
        if (taskRunner != null || State == DownloadState.Done)
        {
            return;
        }

        State = DownloadState.Start;

        // These shared handlers are added after any the Create methods attached, and a multicast
        // delegate runs handlers in the order added, so task-specific handlers such as the
        // master-data ones run first.
        foreach (var task in tasks)
        {
            task.OnStart += this.LogTaskStart;
            task.OnProgress += this.UpdateProgressLabelForDownloadTask;
            task.OnFinish += this.LogTaskFinish;
            task.OnFail += this.ShowError;
        }

        // On success State becomes Done before onFinish runs; on abort State becomes Failed and
        // onFinish is never called. Clearing taskRunner in both cases reopens the guard above.
        taskRunner = new TaskRunner(tasks);
        taskRunner.Start(() =>
        {
            State = DownloadState.Done;
            taskRunner = null;

            onFinish();
        },
        () =>
        {
            State = DownloadState.Failed;
            taskRunner = null;
        });
    }

    /// <summary>
    /// Besides the sync itself, this task drives page-level side effects: a simulated progress
    /// counter while waiting, and on success the shop, review version and bundle manager are
    /// refreshed from the synced model, with State set to MasterDataSynced before the bundle reset.
    /// </summary>
    SyncMasterDataTask CreateSyncMasterDataTask()
    {
        var task = new SyncMasterDataTask(Main.Model.Mst);

        task.OnStart += _task =>
        {
            State = DownloadState.MasterDataSyncing;

            // 真っ黒背景だと操作できない感じが残るので進行具合を無理やり表現する
            mstDownloadingCoroutine = StartMstDownloadingProgress();
            StartCoroutine(mstDownloadingCoroutine);
        };

        // Any progress report, finish or failure stops the simulated counter, leaving later label
        // updates to the task's own reports.
        task.OnProgress += (_task, progressRate, loadingType, contentsForDebug) =>
        {
            StopMstDownloadingProgress();
        };

        task.OnFinish += _task =>
        {
            Main.Pages.ShopCtrl.Init();
            StylishVersion.UpdateReviewVersion(Main.Model.Mst.iOSInReviewClientVersion);

            State = DownloadState.MasterDataSynced;

            Main.Res.Bundle.ResetByMasterData();

            StopMstDownloadingProgress();
        };

        task.OnFail += (_task, error) =>
        {
            StopMstDownloadingProgress();
        };

        return task;
    }

    PlayersInitializeTask CreatePlayersInitializeTask()
    {
        return new PlayersInitializeTask(Main.Model.User);
    }

    DownloadAssetBundleTask CreateDownloadAssetBundleTask()
    {
        return new DownloadAssetBundleTask(Main.Res.Bundle, Main.Model.User);
    }

    DownloadTutorialAssetBundleTask CreateDownloadTutorialAssetBundleTask()
    {
        return new DownloadTutorialAssetBundleTask(Main.Res.Bundle);
    }

    SyncPlayersSelfTask CreateSyncPlayersSelfTask()
    {
        return new SyncPlayersSelfTask(Main.Model.User);
    }

    SyncPlayersSelfTask CreateReSyncPlayersSelfTask()
    {
        return new SyncPlayersSelfTask(Main.Model.User, true);
    }

    WaitUiSetupTask CreateWaitUiSetupTask()
    {
        return new WaitUiSetupTask(this);
    }

    void Log(string text)
    {
    }

    /// <summary>
    /// Simulates progress: the rate grows by 0.005 every 0.2 seconds, i.e. 2.5% per second,
    /// reaching 1.0 after 200 steps (40 seconds); the loop has no exit of its own, so only
    /// StopMstDownloadingProgress ends it.
    /// </summary>
    IEnumerator StartMstDownloadingProgress()
    {
        var percent = 0.0f;

        for (; ; )
        {
            UpdateProgressLabel(percent, "Master Data ");
            percent += 0.005f;
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Does nothing when no counter runs, so the several callbacks that call this can overlap.
    /// </summary>
    void StopMstDownloadingProgress()
    {
        if (mstDownloadingCoroutine != null)
        {
            StopCoroutine(mstDownloadingCoroutine);
            mstDownloadingCoroutine = null;
        }
    }

    /// @param progress [0.0, 1.0]
    void UpdateProgressLabel(float progress, string loadingType, string contentsForDebug = null)
    {
        // Applies the update at once when the UI exists; otherwise it becomes the single pending
        // action, so only the newest update made before setup is shown when OnUiSetuped replays
        // it.
        var action = new Action(() =>
        {
            contentsForDebug = null;
            ui.UpdateLabel(progress, loadingType, contentsForDebug);
        });

        if (ui)
        {
            action();
        }
        else
        {
            onUiSetupedUpdateProgressLabel = action;
        }
    }

    /// <summary>
    /// Adapter matching the OnTaskProgress signature; the task argument is not used.
    /// </summary>
    void UpdateProgressLabelForDownloadTask(IDownloadTask task, float progress, string loadingType, string contentsForDebug = null)
    {
        UpdateProgressLabel(progress, loadingType, contentsForDebug);
    }

    /// <summary>
    /// A null message marks an error the app handled itself and opens no dialog; any other message,
    /// empty included, opens the network error dialog. Example: a master-data failure with
    /// isAppHandleError false carries an empty string, so a dialog appears.
    /// </summary>
    void ShowError(IDownloadTask task, TaskError error)
    {
        Log(string.Format("{0}失敗 : {1}", task.GetType().Name, error.Message));
        if (error.Message == null) { return; }

        Main.Error.ShowNetworkErrorDialog(error.Message);
    }

    void LogTaskStart(IDownloadTask task)
    {
        Log(string.Format("{0}開始", task.GetType().Name));
    }

    void LogTaskFinish(IDownloadTask task)
    {
        Log(string.Format("{0}完了", task.GetType().Name));
    }

    /// <summary>
    /// Reads tips from the master data model as it stands when the UI is built, which can be before
    /// the master-data sync task has run.
    /// </summary>
    void SetupTips()
    {
        ui.SetupTips(Main.Model.Mst.GetCharacterTipsInfos());
    }

    /// <summary>
    /// Forwards swipes to the tips carousel only once the UI exists.
    /// </summary>
    void OnSwipe(SwipeGesture gesture)
    {
        if (ui != null)
        {
            ui.OnSwipe(gesture);
        }
    }

    /// <summary>
    /// Signatures of the four events each IDownloadTask exposes; the tasks here pass progressRate
    /// in [0, 1].
    /// </summary>
    public delegate void OnTaskStart(IDownloadTask task);
    public delegate void OnTaskProgress(IDownloadTask task, float progressRate, string loadingType, string contentsForDebug);
    public delegate void OnTaskFinish(IDownloadTask task);
    public delegate void OnTaskFail(IDownloadTask task, TaskError error);
    public enum DownloadState
    {
        Init,
        Start,
        MasterDataSyncing,
        MasterDataSynced,
        Done,
        Failed
    }

    /// <summary>
    /// ShowError treats a null Message as no dialog to show.
    /// </summary>
    public class TaskError
    {
        public TaskError(string message)
        {
            this.Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// Runs tasks one at a time with no loop: each task calls Finish or Abort on this runner when
    /// it ends, and Finish starts the next task, so control passes through task callbacks.
    /// </summary>
    public class TaskRunner
    {
        Action onFinish;
        Action onAbort;

        public Queue<IDownloadTask> Queue { get; private set; }
        /// <summary>
        /// Task count at construction; it does not change as the queue drains.
        /// </summary>
        public int AllCount { get; private set; }
        public IDownloadTask CurrentTask { get; private set; }

        public TaskRunner(IEnumerable<IDownloadTask> tasks)
        {
            this.Queue = new Queue<IDownloadTask>(tasks);
            this.AllCount = this.Queue.Count;
        }

        public void Start(Action onFinish = null, Action onAbort = null)
        {
            this.onFinish = onFinish;
            this.onAbort = onAbort;
            this.Next();
        }

        /// <summary>
        /// With an empty queue, including an empty task array, onFinish runs right away; otherwise
        /// the next task starts and may finish synchronously, re-entering here before Start
        /// returns.
        /// </summary>
        void Next()
        {
            if (this.Queue.Count <= 0)
            {
                if (this.onFinish != null)
                {
                    this.onFinish();
                }
                return;
            }

            CurrentTask = Queue.Dequeue();
            CurrentTask.Start(this);
        }

        public void Finish(IDownloadTask task)
        {
            Next();
        }

        /// <summary>
        /// Clearing the queue and onFinish means a later Finish reaches an empty queue and calls
        /// nothing.
        /// </summary>
        public void Abort(IDownloadTask task)
        {
            this.Queue.Clear();
            this.onFinish = null;

            if (this.onAbort != null)
            {
                this.onAbort();
            }
        }
    }

    /// <summary>
    /// Implementations raise OnStart, usually an initial OnProgress at 0, then either OnFinish with
    /// runner.Finish or OnFail with runner.Abort.
    /// </summary>
    public interface IDownloadTask
    {
        void Start(TaskRunner taskRunner);


        OnTaskStart OnStart { get; set; }

        OnTaskProgress OnProgress { get; set; }

        OnTaskFinish OnFinish { get; set; }

        OnTaskFail OnFail { get; set; }
    }
    public class SyncMasterDataTask : IDownloadTask
    {
        MstModel masterDataModel;

        public SyncMasterDataTask(MstModel mstModel)
        {
            this.masterDataModel = mstModel;
        }

        public void Start(TaskRunner taskRunner)
        {
            if (this.OnStart != null) { this.OnStart(this); }
            if (this.OnProgress != null) { this.OnProgress(this, 0.0f, "Master Data ", null); }

            // The percent is capped at 100 and clamped to [0, 1]: 37 gives 0.37, 150 gives 1.0,
            // and -5 gives 0.0.
            this.masterDataModel.StartMasterDataSync(
                (percent) =>
                {
                    float progressRate = Mathf.Clamp01(Mathf.Min(percent, 100) / 100.0f);

                    if (this.OnProgress != null) { this.OnProgress(this, progressRate, "Master Data ", null); }
                },
                () =>
                {
                    if (this.OnFinish != null) { this.OnFinish(this); }
                    taskRunner.Finish(this);
                },
                (isAppHandleError, e) =>
                {
                    // Null when the app handled the error itself, so ShowError opens no dialog;
                    // otherwise the empty message still opens one.
                    string message = isAppHandleError
                        ? null
                        : string.Empty;
                    if (this.OnFail != null) { this.OnFail(this, new TaskError(message)); }

                    taskRunner.Abort(this);
                }
            );
        }


        public OnTaskStart OnStart { get; set; }

        public OnTaskProgress OnProgress { get; set; }

        public OnTaskFinish OnFinish { get; set; }

        public OnTaskFail OnFail { get; set; }
    }

    class PlayersInitializeTask : IDownloadTask
    {
        UserModel userModel;

        public PlayersInitializeTask(UserModel userModel)
        {
            this.userModel = userModel;
        }

        public void Start(TaskRunner taskRunner)
        {
            if (this.OnStart != null) { this.OnStart(this); }
            if (this.OnProgress != null) { this.OnProgress(this, 0.0f, "Player Data ", null); }

            // When no initialization is needed the task finishes at once, within Start.
            if (!userModel.IsNeedPlayersInitialize())
            {
                if (this.OnFinish != null) { this.OnFinish(this); }
                taskRunner.Finish(this);
                return;
            }

            userModel.StartPlayersInitialize(
                () =>
                {
                    if (this.OnFinish != null) { this.OnFinish(this); }
                    taskRunner.Finish(this);
                },
                (isAppHandleError) =>
                {
                    string message = isAppHandleError
                        ? null
                        : string.Empty;
                    if (this.OnFail != null) { this.OnFail(this, new TaskError(message)); }
                    taskRunner.Abort(this);
                }
            );
        }

        public OnTaskStart OnStart { get; set; }

        public OnTaskProgress OnProgress { get; set; }

        public OnTaskFinish OnFinish { get; set; }

        public OnTaskFail OnFail { get; set; }
    }

    private class DownloadAssetBundleTask : IDownloadTask
    {
        BundleMng bundleManager;
        UserModel userModel;


        public DownloadAssetBundleTask(BundleMng bundleManager, UserModel userModel)
        {
            this.bundleManager = bundleManager;
            this.userModel = userModel;
        }

        public void Start(TaskRunner taskRunner)
        {
            if (this.OnStart != null) { this.OnStart(this); }
            if (this.OnProgress != null) { this.OnProgress(this, 0.0f, "Game Data ", null); }

            // Multiplayer bundles are added only after the player has cleared that tutorial step;
            // Distinct drops keys listed under both situations so each is requested once.
            IEnumerable<string> multiKeys = userModel.IsCleardTutorial(TutorialClearType.DisplayedMultiQuest)
                ? this.bundleManager.GetKeysForSituation("multi")
                : new string[] { };
            this.bundleManager.DownloadItems(
                this.bundleManager.GetKeysForSituation("start").Concat(multiKeys).Distinct(),
                () =>
                {
                    if (this.OnFinish != null) { this.OnFinish(this); }
                    taskRunner.Finish(this);
                },
                (key, error) =>
                {
                    string message = string.Format("{0}: {1}", key, error);
                    if (this.OnFail != null) { this.OnFail(this, new TaskError(message)); }
                    taskRunner.Abort(this);
                },
                (metadata, allCount, nowCount) =>
                {
                    // Zero items counts as complete; e.g. 3 of 12 gives 0.25. The current file
                    // name goes out as contentsForDebug.
                    float progressRate = allCount == 0 ? 1.0f : ((float)nowCount / (float)allCount);
                    if (this.OnProgress != null) { this.OnProgress(this, progressRate, "Game Data ", metadata.FileName); }
                }
            );
        }


        public OnTaskStart OnStart { get; set; }

        public OnTaskProgress OnProgress { get; set; }

        public OnTaskFinish OnFinish { get; set; }

        public OnTaskFail OnFail { get; set; }
    }

    private class DownloadTutorialAssetBundleTask : IDownloadTask
    {
        BundleMng bundleManager;

        public DownloadTutorialAssetBundleTask(BundleMng bundleManager)
        {
            this.bundleManager = bundleManager;
        }

        public void Start(TaskRunner taskRunner)
        {
            if (this.OnStart != null) { this.OnStart(this); }
            if (this.OnProgress != null) { this.OnProgress(this, 0.0f, "Game Data ", null); }

            // Tutorial bundles plus all sound-effect and music bundles, de-duplicated; progress
            // and errors are handled as in DownloadAssetBundleTask.
            this.bundleManager.DownloadItems(
                this.bundleManager.GetKeysForSituation("tutorial")
                    .Concat(this.bundleManager.GetKeysForTag("sound_effect"))
                    .Concat(this.bundleManager.GetKeysForTag("sound_music"))
                    .Distinct(),
                () =>
                {
                    if (this.OnFinish != null) { this.OnFinish(this); }
                    taskRunner.Finish(this);
                },
                (key, error) =>
                {
                    string message = string.Format("{0}: {1}", key, error);
                    if (this.OnFail != null) { this.OnFail(this, new TaskError(message)); }
                    taskRunner.Abort(this);
                },
                (metadata, allCount, nowCount) =>
                {
                    float progressRate = allCount == 0 ? 1.0f : ((float)nowCount / (float)allCount);
                    if (this.OnProgress != null) { this.OnProgress(this, progressRate, "Game Data ", metadata.FileName); }
                }
            );
        }

        public OnTaskStart OnStart { get; set; }

        public OnTaskProgress OnProgress { get; set; }

        public OnTaskFinish OnFinish { get; set; }

        public OnTaskFail OnFail { get; set; }
    }

    private class SyncPlayersSelfTask : IDownloadTask
    {
        UserModel userModel;
        /// <summary>
        /// When true, the sync is skipped if a player is already loaded, as in the re-sync step of
        /// the normal start.
        /// </summary>
        bool checkNeed;

        public SyncPlayersSelfTask(UserModel userModel, bool checkNeed = false)
        {
            this.userModel = userModel;
            this.checkNeed = checkNeed;
        }

        public void Start(TaskRunner taskRunner)
        {
            if (this.OnStart != null) { this.OnStart(this); }
            if (this.OnProgress != null) { this.OnProgress(this, 0.0f, "Player Data ", null); }

            // Shared by the skip path and the success path; it reports 1.0 so the bar reads full
            // before the next task resets it to 0.
            Action finish =
                () =>
                {
                    if (this.OnProgress != null) { this.OnProgress(this, 1.0f, "Player Data ", null); }
                    if (this.OnFinish != null) { this.OnFinish(this); }
                    taskRunner.Finish(this);
                };

            if (checkNeed && userModel.Player != null)
            {
                finish();
                return;
            }

            userModel.StartPlayersSelfSync(
                () =>
                {
                    finish();
                },
                (status) =>
                {
                    // This failure carries a fixed, non-null message, so ShowError always opens a
                    // dialog for it.
                    if (this.OnFail != null) { this.OnFail(this, new TaskError("サービス終了")); }
                    taskRunner.Abort(this);
                },
                (isAppHandleError, exception) =>
                {
                    // Unlike the other tasks, an error the app did not handle carries the
                    // exception's own message into the dialog.
                    string message = isAppHandleError
                        ? null
                        : exception.Message;
                    if (this.OnFail != null) { this.OnFail(this, new TaskError(message)); }
                    taskRunner.Abort(this);
                }
            );
        }

        public OnTaskStart OnStart { get; set; }

        public OnTaskProgress OnProgress { get; set; }

        public OnTaskFinish OnFinish { get; set; }

        public OnTaskFail OnFail { get; set; }
    }

    public class WaitUiSetupTask : IDownloadTask
    {
        DownloadCtrl downloadCtrl;

        public WaitUiSetupTask(DownloadCtrl downloadCtrl)
        {
            this.downloadCtrl = downloadCtrl;
        }

        /// <summary>
        /// Raises no progress, so the label keeps the previous task's last value while this waits
        /// for the UI.
        /// </summary>
        public void Start(TaskRunner taskRunner)
        {
            if (this.OnStart != null) { this.OnStart(this); }


            downloadCtrl.WaitUiSetup(() =>
            {
                if (this.OnFinish != null) { this.OnFinish(this); }
                taskRunner.Finish(this);
            });
        }

        public OnTaskStart OnStart { get; set; }

        public OnTaskProgress OnProgress { get; set; }

        public OnTaskFinish OnFinish { get; set; }

        public OnTaskFail OnFail { get; set; }
    }
}
