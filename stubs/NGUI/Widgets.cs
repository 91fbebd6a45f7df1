// Stand-in for NGUI (UIWidget, UILabel, UISprite, UITexture, UIAtlas): widgets hold their values (text,
// texture, sprite name, colour, size); nothing is drawn. Written from the callers in src/; see README.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight
	}

	[SerializeField] Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] AspectRatioSource mKeepAspectRatio = AspectRatioSource.Free;

	// Width over height, kept while keepAspectRatio is not Free.
	public float aspectRatio = 1f;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	// Setting one side of a widget that keeps its aspect ratio from that side makes the other follow.
	public int width
	{
		get { return mWidth; }
		set
		{
			mWidth = value;
			if (mKeepAspectRatio == AspectRatioSource.BasedOnWidth)
				mHeight = Mathf.RoundToInt(value / aspectRatio);
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = value;
			if (mKeepAspectRatio == AspectRatioSource.BasedOnHeight)
				mWidth = Mathf.RoundToInt(value * aspectRatio);
		}
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	public AspectRatioSource keepAspectRatio
	{
		get { return mKeepAspectRatio; }
		set
		{
			mKeepAspectRatio = value;
			if (value != AspectRatioSource.Free && mHeight != 0)
				aspectRatio = (float)mWidth / mHeight;
		}
	}

	// Sizes the widget to its content where the content has a size (a texture); others keep theirs.
	public virtual void MakePixelPerfect()
	{
	}

	// Geometry and parent panel are a renderer's concern: nothing to rebuild here.
	public void ParentHasChanged()
	{
	}

	public void SetDirty()
	{
	}

	void Update()
	{
		OnUpdate();
	}

	protected virtual void OnUpdate()
	{
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public Font trueTypeFont;

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] bool mFixedAspect;

	public Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			mTexture = value;
			UseTextureAspect();
		}
	}

	// When set, the aspect ratio comes from the texture.
	public bool fixedAspect
	{
		get { return mFixedAspect; }
		set
		{
			mFixedAspect = value;
			UseTextureAspect();
		}
	}

	public override void MakePixelPerfect()
	{
		if (mTexture != null)
		{
			mWidth = mTexture.width;
			mHeight = mTexture.height;
		}
	}

	void UseTextureAspect()
	{
		if (mFixedAspect && mTexture != null && mTexture.height != 0)
			aspectRatio = (float)mTexture.width / mTexture.height;
	}
}

// The sprite sheet a UISprite names its sprite in; it holds no art here.
public class UIAtlas : MonoBehaviour
{
}
