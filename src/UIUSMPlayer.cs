/*
 * Plays a movie file into this object's UITexture through a CriManaPlayer component that is added
 * for each playback and destroyed afterwards. The coroutine waits for the player to become ready,
 * sizes the texture to its parent, and shows the movie material until playback ends.
 * playEndCallback is called on every exit, including errors. PlayUsingCoroutine lets a caller
 * yield until that point, while Play runs detached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(UITexture))]
public class UIUSMPlayer : MonoBehaviour
{
	public enum ScreenSizeMode
	{
		None,
		Fit,
		Fill,
	}

	public ScreenSizeMode screenSizeMode = ScreenSizeMode.None;

	public IEnumerator PlayUsingCoroutine(string fileName, System.Action playEndCallback = null)
	{
		yield return StartCoroutine(_Play(fileName, playEndCallback));
	}

	public void Play(string fileName, System.Action playEndCallback = null)
	{
		StartCoroutine(_Play(fileName, playEndCallback));
	}

	private IEnumerator _Play(string fileName, System.Action playEndCallback = null)
	{
		var tex = this.GetComponent<UITexture>();
		var player = this.gameObject.AddComponent<CriManaPlayer>();
		player.flipLeftRight = false;
		player.flipTopBottom = false;
		player.playOnStart = false;
		player.loop = false;
		player.additiveMode = true;
		// Movie sound follows the sound effect volume.
		player.volume = AudioPlayer.GetInstance().VolumeSE;
		player.SetFile(null, fileName);
		player.Prepare();

		// An error or stop before Ready ends playback without showing the texture, and the
		// callback is still called.
		while (player.status != CriManaPlayer.Status.Ready)
		{
			if (player.status == CriManaPlayer.Status.Error || player.status == CriManaPlayer.Status.Stop)
			{
				GameObject.Destroy(player);
				if (playEndCallback != null)
				{
					playEndCallback();
				}
				yield break;
			}

			yield return null;
		}

		this.UpdateScreenSize(player.movieInfo.width, player.movieInfo.height);

		// UITextureをレイアウトで配置して、UIPanelに再配置させるために1フレーム待つ
		yield return null;

		tex.enabled = true;
		
		player.Play();
		tex.material = player.movieMaterial;
		// Falls back to the material's Texture_y texture when mainTexture is null.
		tex.mainTexture = player.movieMaterial.mainTexture ?? player.movieMaterial.GetTexture("Texture_y");
		
		while (player.status != CriManaPlayer.Status.PlayEnd)
		{
			if (player.status == CriManaPlayer.Status.Error)
			{
				GameObject.Destroy(player);
				tex.enabled = false;
				
				if (playEndCallback != null)
				{
					playEndCallback();
				}
				yield break;
			}
			
			yield return null;
		}
		
		GameObject.Destroy(player);
		tex.enabled = false;

		if (playEndCallback != null)
		{
			playEndCallback();
		}
	}

	/// <summary>
	/// With None, no parent, or a parent that is neither UIWidget nor UIPanel, the texture layout
	/// is left unchanged.
	/// </summary>
	private void UpdateScreenSize(uint width, uint height)
	{
		if (this.screenSizeMode == ScreenSizeMode.None)
		{
			// 何もしない
			return;
		}

		var tex = this.GetComponent<UITexture>();
		UIRect parent = tex.parent;

		if (parent == null)
		{
			// 何もしない
			return;
		}

		float boxWidth = 0;
		float boxHeight = 0;

		UIWidget widget = parent as UIWidget;
		UIPanel panel = parent as UIPanel;

		if (widget != null)
		{
			boxWidth = widget.width;
			boxHeight = widget.height;
		}
		else if (panel != null)
		{
			boxWidth = panel.width;
			boxHeight = panel.height;
		}
		else
		{
			// 知らない親だからなにもしない
			return;
		}

		// True when the movie is wider than the box; for example, 1920x1080 (1.78) in a 1024x1024
		// box (1.0).
		bool widthSideInTexel = ((float)width / (float)height) > (boxWidth / boxHeight);

		tex.aspectRatio = (float)width / (float)height;
		// Fit on a wider movie, or Fill on a taller one, takes aspect from the width and anchors
		// left and right to the parent; the other two cases anchor top and bottom. So Fit spans
		// the full width with the 1920x1080 movie, while Fill matches the height and lets the
		// sides overflow.
		tex.keepAspectRatio = (widthSideInTexel == (this.screenSizeMode == ScreenSizeMode.Fit)) ? UITexture.AspectRatioSource.BasedOnWidth : UITexture.AspectRatioSource.BasedOnHeight;

		if ((this.screenSizeMode == ScreenSizeMode.Fit && widthSideInTexel)
			|| (this.screenSizeMode == ScreenSizeMode.Fill && !widthSideInTexel))
		{
			// 横に幅に合わせて上下が合う
			tex.leftAnchor.Set(parent.transform, 0.0f, 0.0f);
			tex.rightAnchor.Set(parent.transform, 1.0f, 0.0f);
			tex.topAnchor.target = null;
			tex.bottomAnchor.target = null;
		}
		else
		{
			// 横に高さに合わせて左右が合う
			tex.leftAnchor.target = null;
			tex.rightAnchor.target = null;
			tex.topAnchor.Set(parent.transform, 1.0f, 0.0f);
			tex.bottomAnchor.Set(parent.transform, 0.0f, 0.0f);
		}

		// Applies the new anchor targets at once.
		tex.ResetAnchors();
	}
}
