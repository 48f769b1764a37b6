using UnityEngine;

/// <summary>
/// The loading screen: shown while a game or a scene loads, with a progress bar, a caption
/// (tGameLoad) and a background picked at random from backgroundImageList.
/// </summary>
public class LoadScreenController : MonoBehaviour
{
	public UIProgressBar bar;
	public Translate tGameLoad;
	public UITexture background;
	public string[] backgroundImageList;

	/// <summary>
	/// 0 to 1.
	/// </summary>
	public float Progress
	{
		get { return bar.value; }
		set { bar.value = value; }
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ShowNewTex()
	{
		if(backgroundImageList.Length > 0)
			background.mainTexture = Resources.Load<Texture2D>(backgroundImageList[Random.Range(0, backgroundImageList.Length)]);
	}
}
