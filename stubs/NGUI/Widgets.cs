// Stand-in for NGUI (Tasharen Entertainment's UI asset): the drawn elements. UIRect (anchors, alpha),
// UIWidget (colour, size), sprites, textures, labels, UIPanel (alpha, clip region), UIRoot,
// UIStretch. Nothing is drawn; the widgets keep their state. Anchors are kept but lay nothing out.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// The relative part of an anchor is not kept: nothing is laid out here.
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }
	// Corners bottom-left, top-left, top-right, bottom-right; local to the rect, and in world space.
	public abstract Vector3[] localCorners { get; }
	public virtual Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < c.Length; i++) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	// No layout here: anchoring moves nothing.
	public void UpdateAnchors() { }
	public void ResetAndUpdateAnchors() { }

	internal static Vector3[] Corners(float x0, float y0, float x1, float y1)
	{
		return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
	}
}

public class UIWidget : UIRect
{
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

	// With a kept aspect ratio the other side follows.
	public int width
	{
		get { return mWidth; }
		set
		{
			mWidth = Math.Max(0, value);
			if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
		}
	}
	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = Math.Max(0, value);
			if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
		}
	}

	// The rect centred on the widget's position: (left, bottom, right, top).
	public virtual Vector4 drawingDimensions { get { return new Vector4(-mWidth * 0.5f, -mHeight * 0.5f, mWidth * 0.5f, mHeight * 0.5f); } }
	public override Vector3[] localCorners
	{
		get { Vector4 d = drawingDimensions; return Corners(d.x, d.y, d.z, d.w); }
	}

	// A box collider on the widget takes the widget's size.
	public void ResizeCollider()
	{
		foreach (BoxCollider box in GetComponents<BoxCollider>())
		{
			box.center = Vector3.zero;
			box.size = new Vector3(mWidth, mHeight, box.size.z);
		}
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically }

	[SerializeField] Flip mFlip = Flip.Nothing;
	[SerializeField] float mFillAmount = 1f;

	public Flip flip { get { return mFlip; } set { mFlip = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName = "";
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }

	// Which [url=...] link is under a point needs the text's glyph layout, which is not made here: the
	// text's first link stands for any point.
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		int i = mText.IndexOf("[url=", StringComparison.Ordinal), end = i < 0 ? -1 : mText.IndexOf(']', i);
		return end < 0 ? null : mText.Substring(i + 5, end - i - 5);
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector2 mClipOffset;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	// Centre (x, y) and size (z, w) of the clip region.
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	// No panel clips here: a panel's size is the screen's.
	public float height { get { return Screen.height; } }

	public override Vector3[] localCorners
	{
		get
		{
			float x = mClipOffset.x + mClipRange.x, y = mClipOffset.y + mClipRange.y, w = Screen.width * 0.5f, h = Screen.height * 0.5f;
			return Corners(x - w, y - h, x + w, y + h);
		}
	}
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}

public class UIStretch : MonoBehaviour
{
	public Vector2 initialSize = Vector2.one;
}
