/*
 * Shows a banner image from a URL in a popup and keeps each download on disk. SetImageUrl stores
 * the URL and its 64-bit hash and sets the dirty flag. The next Update starts LoadImage. LoadImage
 * reads the file named after the hash if it exists, and otherwise requests the URL. It saves new
 * downloads under that name and puts the texture on uiTexture. A failed request sets the flag
 * again, so loading repeats on the following frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Sydaza;

public class RookieLoginBonusDeluxeGUI : PopupGUINode
{
	public class RookieLoginBonusDeluxeGUILoader : PrefabLoader
	{
		protected override UnityEngine.Object Load()
		{
			return Resources.Load("UI/RookieLoginBonus/RookieDeluxeRewardPopup");
		}
	}
	
	public const string GUI_NAME = "RookieDeluxeRewardPopup";
	
	public UITexture uiTexture;

	private string m_imgUrl;
	private ulong m_nameHash;
	private Texture2D m_bannerTexture;
	private bool m_isDirty;
	
	public void SetImageUrl(string imgUrl)
	{
		m_imgUrl = imgUrl;
		m_nameHash = CryptoTools.SuperFastHash64(m_imgUrl);
		m_isDirty = true;
	}
	
	void Update()
	{
		if(m_isDirty)
		{
			StartCoroutine(LoadImage());
		}
	}
	
	IEnumerator LoadImage()
	{
		// Cleared before the first yield, which runs inside StartCoroutine, so Update starts only
		// one load per request.
		m_isDirty = false;

		WWW www;
		if(System.IO.File.Exists(Application.temporaryCachePath + "/" + m_nameHash + ".png"))
		{
			www = new WWW("file:///" + Application.temporaryCachePath + "/" + m_nameHash + ".png");
		}
		else
		{
			www = new WWW(m_imgUrl);
		}
		
		yield return www;
		
		if(www.error == null && www.bytesDownloaded > 0)
		{
			// Only network downloads are written, because a read from the cached file finds the
			// file already present.
			if(System.IO.File.Exists(Application.temporaryCachePath + "/" + m_nameHash + ".png") == false)
			{
				System.IO.FileStream fs = new System.IO.FileStream(Application.temporaryCachePath + "/" + m_nameHash + ".png", System.IO.FileMode.Create);
				byte[] data = www.bytes;
				fs.Write(data, 0, data.Length);
				fs.Close();
			}
			
			// LoadImageIntoTexture replaces the 1x1 size with the decoded image's size.
			m_bannerTexture = new Texture2D(1, 1);
			www.LoadImageIntoTexture(m_bannerTexture);
			uiTexture.mainTexture = m_bannerTexture;
			uiTexture.MakePixelPerfect();

			// For example, a 1200x600 image exceeds the width limit and is fitted to a 1024x768
			// frame, while a 1024x768 image keeps its pixel-perfect size.
			if(m_bannerTexture.width > 1024 || m_bannerTexture.height > 768)
			{
				GUIHelper.MakeWidgetFitFrame(uiTexture, new Vector2(1024, 768), 1);
			}
		}
		else if(www.error != null)
		{
			m_isDirty = true;
		}
		
		//avoid memory leak
		www.Dispose();
		www = null;
	}
	
	private void OnDestroy()
	{
		if(m_bannerTexture != null)
		{
			// Textures created at runtime are not freed with the GameObject, so the one made in
			// LoadImage is destroyed here.
			Destroy(m_bannerTexture);
		}
	}
	
	protected override void OnNodeReady()
	{
		//dont scale
		m_tweenEffect = TweenEffect.None;
		
		base.OnNodeReady();
	}
}
