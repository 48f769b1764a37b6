/*
 * Plays the intro movies in order on a UI texture with their sound, moving on when a movie stops
 * or any key is pressed. A movie that is not ready sets a loading flag, and Update starts it once
 * it is. After the last movie the object deactivates itself, enables the follow-up object and
 * loads the named level if one is given.
 */
using UnityEngine;

public class IntroPremovieControl : MonoBehaviour
{
	public MovieTexture[] preMovies;
	public UITexture playerTex;
	public GameObject activateAfter;
	public string loadAfter = string.Empty;
	
	int cmovie;
	MovieTexture cur;
	bool loading;
	UIStretch stretcher;

	void Awake ()
	{
		cmovie = 0;
		stretcher = playerTex.GetComponent<UIStretch> ();
		PlayNextMovie ();
	}

	void DoPlay ()
	{
		if (stretcher != null)
		{
			stretcher.initialSize = new Vector2 (cur.width, cur.height);
		}
		cur.Play ();
		GetComponent<AudioSource> ().clip = cur.audioClip;
		GetComponent<AudioSource> ().Play ();
	}

	void PlayNextMovie ()
	{
		// While a movie is still loading, the calls Update makes each frame return here, so a key
		// press cannot skip it before it has played.
		if (loading)
		{
			return;
		}
		if (cmovie >= preMovies.Length)
		{
			if (cur != null)
			{
				GetComponent<AudioSource> ().Stop ();
			}
			gameObject.SetActive (false);
			if (activateAfter != null)
			{
				activateAfter.SetActive (true);
			}
			if (!string.IsNullOrEmpty (loadAfter))
			{
				Application.LoadLevel (loadAfter);
			}
		}
		else
		{
			cur = preMovies [cmovie++];
			playerTex.mainTexture = cur;
			if (cur.isReadyToPlay)
			{
				DoPlay ();
			}
			else
			{
				loading = true;
			}
		}
	}

	void Update ()
	{
		if (cur == null || !cur.isPlaying || Input.anyKeyDown)
		{
			PlayNextMovie ();
		}
		if (cur != null && loading)
		{
			if (cur.isReadyToPlay)
			{
				DoPlay ();
				loading = false;
			}
		}
	}
}
