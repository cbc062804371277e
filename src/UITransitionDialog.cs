/*
 * Fades a sprite in after a short delay. Start hides it at alpha 0, StartTransition switches it on
 * 0.1 seconds later, and Update then raises alpha until it reaches 1 and calls Finish.
 */
using UnityEngine;

public class UITransitionDialog : UITransitionBase
{
	private UISprite s;
	private float targetAlpha = 0.0f;

	private void Start()
	{
		this.GetComponent<UISprite>().alpha = 0;
		this.gameObject.SetActive(false);

		this.Invoke("StartTransition", 0.1f);
	}

	private void Update()
	{
		if(s != null)
		{
			// At ALPHA_SPEED 5 the fade takes about 0.2 seconds, for example about 12 frames at 60
			// fps.
			s.alpha += ALPHA_SPEED * Time.deltaTime;
			s.alpha = Mathf.Clamp01(s.alpha);

			// だいたいあってたら終わりにしちゃいます
			if(Mathf.Abs(s.alpha - targetAlpha) < 0.001f)
			{
				s.alpha = targetAlpha;
				this.s = null;
				this.Finish();
			}
		}
	}

	private void StartTransition()
	{
		this.gameObject.SetActive(true);
		this.s = this.GetComponent<UISprite>();
		this.targetAlpha = 1;
	}
}
