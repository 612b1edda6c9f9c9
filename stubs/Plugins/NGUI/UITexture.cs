// Stand-in for NGUI 2's UITexture: a widget showing a whole texture through its own material.
using UnityEngine;

public class UITexture : UIWidget
{
	Texture mTexture;
	Material mMat;

	public Texture mainTexture
	{
		get { return mMat != null && mMat.mainTexture != null ? mMat.mainTexture : mTexture; }
		set
		{
			mTexture = value;
			if (mMat != null)
			{
				mMat.mainTexture = value;
			}
		}
	}

	// Made on first use once there is a texture to show, as the widget draws it through a material.
	public Material material
	{
		get
		{
			if (mMat == null && mTexture != null)
			{
				mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
				mMat.mainTexture = mTexture;
			}
			return mMat;
		}
		set { mMat = value; }
	}

	// Sizes the widget to the texture's pixel size.
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null)
		{
			Vector3 scale = transform.localScale;
			scale.x = tex.width;
			scale.y = tex.height;
			transform.localScale = scale;
		}
		base.MakePixelPerfect();
	}
}
