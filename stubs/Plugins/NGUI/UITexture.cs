// Stand-in for the NGUI 2.x texture widget: holds the material (and through it the texture) it displays.
using UnityEngine;

public class UITexture : UIWidget
{
	Material mMat;
	Shader mShader;

	public Material material { get { return mMat; } set { mMat = value; } }

	/// <summary>Setting it without a material gives the widget one of its shader.</summary>
	public Texture mainTexture
	{
		get { return mMat != null ? mMat.mainTexture : null; }
		set
		{
			if (mMat == null) mMat = new Material(shader);
			mMat.mainTexture = value;
		}
	}

	/// <summary>The texture's size in pixels (the placeholder of missing art has none).</summary>
	public override void MakePixelPerfect()
	{
		Texture2D tex = mainTexture as Texture2D;
		if (tex != null && tex.width > 0 && tex.height > 0) cachedTransform.localScale = new Vector3(tex.width, tex.height, 1f);
		base.MakePixelPerfect();
	}

	/// <summary>The material's shader, else the toolkit's default "Unlit/Texture".</summary>
	public Shader shader
	{
		get
		{
			if (mShader == null) mShader = mMat != null ? mMat.shader : null;
			if (mShader == null) mShader = Shader.Find("Unlit/Texture");
			return mShader;
		}
	}
}
