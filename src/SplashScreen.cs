/*
 * Shows image files from a splash folder next to the data folder one after another, then loads
 * scene 1. Start loads every texture, then ShowSplash takes the first, stretches it across the
 * image's width and adds a fade effect whose onComplete calls ShowSplash again. The list drains
 * one texture per call until it is empty. OnClick clears the running effect and moves straight to
 * the next image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour
{
	public Image image;

	public float timeSplash = 5f;

	private List<Texture2D> _splashes = new List<Texture2D>();

	private static Transitions.TransitionFunction cb;

	private void Start()
	{
		LoadSplash();
		ShowSplash();
	}

	private void LoadSplash()
	{
		string path = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/")) + "/splash/";
		if (!Directory.Exists(path))
		{
			return;
		}
		foreach (string file in Directory.GetFiles(path))
		{
			// Contains matches the extension anywhere in the path, with case significant, so
			// ".PNG" files are skipped.
			if (file.Contains(".png") || file.Contains(".jpg") || file.Contains(".jpeg"))
			{
				// The 2x2 size is a placeholder, since LoadImage resizes the texture to the image.
				Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, mipChain: false, linear: true);
				if (ImageConversion.LoadImage(texture, File.ReadAllBytes(file)))
				{
					_splashes.Add(texture);
				}
				// Logged for every matching file, whether it loaded or not.
				Debug.LogWarning("SCL: " + file);
			}
		}
	}

	public void ShowSplash()
	{
		if (_splashes.Count > 0)
		{
			Texture2D texture = _splashes[0];
			_splashes.RemoveAt(0);
			image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
			image.SetNativeSize();
			image.rectTransform.anchorMin = new Vector2(0f, 0.5f);
			image.rectTransform.anchorMax = new Vector2(1f, 0.5f);
			// With anchors spanning the width, zero horizontal offsets stretch the image edge to
			// edge while SetNativeSize sets its height.
			image.rectTransform.offsetMin = new Vector2(0f, image.rectTransform.offsetMin.y);
			image.rectTransform.offsetMax = new Vector2(0f, image.rectTransform.offsetMax.y);
			EffectProc effectProc = FxManager.GetEffectProc(image.gameObject);
			effectProc.AddEffect(new UIImageFadeFx(image.gameObject, timeSplash)
			{
				fadeIn = true,
				transitionFunction = Transitions.sin00,
				onComplete = ShowSplash
			});
		}
		else
		{
			// Also reached at once when no files were found.
			SceneManager.LoadScene(1);
		}
	}

	public void OnClick()
	{
		EffectProc effectProc = FxManager.GetEffectProc(image.gameObject);
		effectProc.ClearEffects();
		ShowSplash();
	}
}
