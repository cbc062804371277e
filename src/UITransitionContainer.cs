/*
 * Fades the enclosing UIPanel in or out over TRANSITION_TIME with iTween, which calls OnUpdateFade
 * on each step and Finish on completion. Colliders under child scroll views are disabled when
 * fading in and re-enabled in Finish, which runs after either direction.
 */
using UnityEngine;

public class UITransitionContainer : UITransitionBase
{
	private Vector3 basePos;
	private UIPanel panel;

	public override void InitTransition()
	{
		base.InitTransition();
	}

	public override void InitIn()
	{
		base.InitIn();
	}

	public override void In()
	{
		base.In();

		{
			// Disabling these colliders stops scroll views from taking touches while the panel is
			// still fading in.
			var components = this.GetComponentsInChildren<UIScrollView>();
			foreach( var c1 in components )
			{
				var c2 = c1.GetComponentsInChildren<Collider>();
				foreach( var c3 in c2 )
				{
					c3.enabled = false;
				}
			}
		}

		// The panel is looked up once in the parents and cached; Out uses the same cache.
		this.panel = this.panel ?? this.GetComponentInParent<UIPanel>();
		this.panel.alpha = 0.0f;

		var config = iTween.Hash();
		config.Add("from", 0.0f);
		config.Add("to", 1.0f);
		config.Add("time", TRANSITION_TIME);
		config.Add("easetype", iTween.EaseType.linear);
		// iTween calls these methods by name on this object, so renaming OnUpdateFade or Finish
		// breaks the fade.
		config.Add("onupdate", "OnUpdateFade");
		config.Add("oncomplete", "Finish");
		iTween.ValueTo(this.gameObject, config);
	}
	
	public override void Out()
	{
		base.Out();

		this.panel = this.panel ?? this.GetComponentInParent<UIPanel>();
		this.panel.alpha = 1.0f;

		var config = iTween.Hash();
		config.Add("from", 1.0f);
		config.Add("to", 0.0f);
		config.Add("time", TRANSITION_TIME);
		config.Add("easetype", iTween.EaseType.linear);
		config.Add("onupdate", "OnUpdateFade");
		config.Add("oncomplete", "Finish");
		iTween.ValueTo(this.gameObject, config);
	}
	
	private void OnUpdateFade(float alpha)
	{
		this.panel.alpha = alpha;
	}

	private void OnInComplete()
	{
	}

	protected override void Finish()
	{
		{
			var components = this.GetComponentsInChildren<UIScrollView>();
			foreach (var c1 in components)
			{
				var c2 = c1.GetComponentsInChildren<Collider>();
				foreach (var c3 in c2)
				{
					c3.enabled = true;
				}
			}
		}

		base.Finish();
	}
}
