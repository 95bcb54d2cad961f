// Stand-in for the NGUI 2.x texture widget: holds the material (and through it the texture) it displays.
using UnityEngine;

public class UITexture : MonoBehaviour
{
	Material mMat;
	Shader mShader;

	public Material material { get { return mMat; } set { mMat = value; } }

	/// <summary>Setting it makes the widget's material (with its shader) when it has none.</summary>
	public Texture mainTexture
	{
		get { return mMat != null ? mMat.mainTexture : null; }
		set
		{
			if (mMat == null) mMat = new Material(shader);
			mMat.mainTexture = value;
		}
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
