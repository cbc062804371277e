/*
 * Base for UI transitions that tracks direction and raises start and finish events carrying
 * InMode, true for in and false for out. Subclasses start their animation after calling base In or
 * Out, and call Finish when it ends.
 */
using UnityEngine;

public abstract class UITransitionBase : MonoBehaviour
{
	protected const float BASE_SCREEN_SIZE = 1024.0f;	// 1024が基準
	protected const float TRANSITION_TIME = 0.2f;
	protected const float ALPHA_SPEED = 5.0f;
	private bool isInitIn = false;

	public System.Action<bool> OnTransitionStart;
	public System.Action<bool> OnTransitionFinish;	// trueなら結果In, falseなら結果はout

	public bool IsInitTransition { get; private set; }
	public bool InMode { get; private set; }

	public virtual void InitTransition()
	{
		IsInitTransition = true;
	}

	public virtual void InitIn()
	{
		isInitIn = true;
	}
	
	public virtual void In()
	{
		this.InMode = true;

		// いきなりInされていて、Init系の呼ばれていなかったら呼んでおく
		if(!isInitIn)
		{
			this.InitIn();
		}

		if(this.OnTransitionStart != null)
		{
			this.OnTransitionStart(this.InMode);
		}
	}
	
	public virtual void Out()
	{
		this.InMode = false;
		this.isInitIn = false;
		if(this.OnTransitionStart != null)
		{
			this.OnTransitionStart(this.InMode);
		}
	}

	protected virtual void Finish()
	{
		if(this.OnTransitionFinish != null)
		{
			this.OnTransitionFinish(this.InMode);
		}
	}
}
