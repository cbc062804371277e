using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 任意のスレッドでUnityのAPIを直接呼ぶとクラッシュするため,実際にUnityのAPIを呼び出すUnityスレッドを明確化するためのクラス.
/// 時間がかかる処理は同期/非同期処理を受け持つスレッドで行い,GUIの更新処理などはこのクラスを利用してUnityスレッドで行う. 
/// 
/// 例：
///
///		Action method = () =>
///			{
///				Thread.Sleep( 5000 );
///				new MainThreadTask(()=> UnityEngine.Debug.Log( "Sleep 5 second" )).Start();
///			};
///		new Thread(()=>method()).Start();
/// </summary>
public sealed class MainThreadTaskRunner : MonoBehaviour
{
    /// <summary>
    /// MainThreadTaskRunnerのインスタンス
    /// </summary>
    private static MainThreadTaskRunner instance = null;
    
    /// <summary>
    /// 本クラスのインスタンスを生成済みかどうか
    /// </summary>
    private static bool IsCreated = false;

    /// <summary>
    /// MainThreadTaskのキュー
    /// </summary>
    private static Queue<MainThreadTaskBase> taskQueue = null;

    /// <summary>
    /// 初期化
    /// </summary>
    public static void Setup()
    {
        CheckInstance();
    }
    
    /// <summary>
    /// タスクをキューに追加
    /// </summary>
    internal static void Enqueue( MainThreadTaskBase task )
     {
        CheckInstance();
        lock( taskQueue )
        {
            taskQueue.Enqueue( task );
        }
    }

    /// <summary>
    /// インスタンスのチェック
    /// </summary>
    private static void CheckInstance()
    {
        // IsCreated is set only after the search or creation succeeds, so a failed attempt is
        // retried on the next call.
        if( !IsCreated )
        {
            try
            {
                instance = FindObjectOfType( typeof( MainThreadTaskRunner ) ) as MainThreadTaskRunner;
                // The queue is created when it does not exist yet; a runner found with
                // FindObjectOfType reuses the static queue left by an earlier creation.
                if( instance == null )
                {
                    GameObject cache = new GameObject( "Main Thread Task Runner" );
                    // Hidden and kept across level loads, so the runner and its pending tasks
                    // outlive scene reloads.
                    cache.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad( cache );
                    taskQueue = new Queue<MainThreadTaskBase>();    

                    instance = cache.AddComponent<MainThreadTaskRunner>();
                }
                if( taskQueue == null )
                {
                    taskQueue = new Queue<MainThreadTaskBase>();
                }
                IsCreated = true;
            }
            catch( Exception err )
            {
                throw new Exception( "Please call the MainThreadTaskRunner.Setup() from one of Unity's event(eg. awake, start) before you use MainThreadTask class! message :" + err.Message );
            }
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
		// Every queued task runs inside this lock, so a task that enqueues another from a worker
		// thread blocks that thread until the batch ends. A re-entrant Enqueue on the main thread
		// is fine because the lock is re-entrant; it lands in the cleared queue and runs next
		// frame.
		lock( taskQueue )
		{
	        if( taskQueue.Count > 0 )
	        {
	            // The queue is copied and emptied before any task runs, so one frame runs only the
	            // tasks present at that moment; a task that throws is logged and the rest still run.
	            MainThreadTaskBase[] taskBases = taskQueue.ToArray();
	            taskQueue.Clear();
	            foreach( MainThreadTaskBase baseClass in taskBases )
	            {
	                try
	                {
	                    baseClass.Run();
	                }
	                catch( Exception err )
	                {
	                    Debug.LogException( err );
	                }
	            }
	        }
		}
    }

    /// <summary>
    /// アプリケーションが終了したら呼ばれる
    /// </summary>
    void OnApplicationQuit()
    {
        taskQueue.Clear();
    }
}

/// <summary>
/// タスク情報
/// </summary>
public class MainThreadTaskBase
{
    /// <summary>
    /// タスクの開始
    /// </summary>
    public void Start()
    {
        // Only enqueues; Run happens in the runner's next Update on the Unity thread.
        MainThreadTaskRunner.Enqueue( this );
    }
    
    /// <summary>
    /// 実行
    /// </summary>
    public virtual void Run(){}
}

/// <summary>
/// Action用のクラス
/// </summary>
public class MainThreadTask : MainThreadTaskBase
{
    private Action method;
    public MainThreadTask( Action method )
    {
        this.method = method;   
    }
    
    public override void Run()
    {
        method();
    }
}

/// <summary>
/// Action<T>用のクラス
/// </summary>
public class MainThreadTask<T> : MainThreadTaskBase
{
    private Action<T> method;
    private T arg;
    public MainThreadTask( Action<T> method, T arg )
    {
        this.method = method;
        this.arg = arg;
    }
    
    public override void Run()
    {
        method( arg );
    }
}

/// <summary>
/// Action<T1,T2>用のクラス
/// </summary>
public class MainThreadTask<T1, T2> : MainThreadTaskBase
{
    private Action<T1, T2> method;
    private T1 arg1;
    private T2 arg2;
    public MainThreadTask( Action<T1, T2> method, T1 arg1, T2 arg2 ) 
    {
        this.method = method;
        this.arg1 = arg1;
        this.arg2 = arg2;
    }
    
    public override void Run()
    {
        method( arg1, arg2 );
    }
}
