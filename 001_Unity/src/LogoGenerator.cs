/*
 * Renders the company logo through a disabled camera into a 256 by 256 render texture, then copies
 * the pixels into logotex so the logo can be used as an ordinary texture.
 */
using System.Collections;
using IndustryModel.Data;
using UnityEngine;

public class LogoGenerator : CompanyLogo
{
	public Camera cam;

	public Texture2D logotex;
	RenderTexture rendertex;

	void Start ()
	{
		logotex = new Texture2D (256, 256);
		if (rendertex == null)
		{
			rendertex = new RenderTexture (256, 256, 32, RenderTextureFormat.ARGB32);
		}
		else
		{
			rendertex.format = RenderTextureFormat.ARGB32;
		}
		cam.targetTexture = rendertex;
		cam.aspect = 1;
		cam.enabled = false;
	}

	public void UpdateCompanyLogo (Logo l)
	{
		SetLogo (l);

		StartCoroutine (DoRender ());
	}

	IEnumerator DoRender ()
	{
		// Two frame waits let the logo set by SetLogo take effect before the manual render.
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		cam.Render ();
		RenderTexture.active = rendertex;
		logotex.ReadPixels (new Rect (0, 0, 256, 256), 0, 0);
		logotex.Apply ();
		RenderTexture.active = null;
	}
}
