using UnityEngine;

/// <summary>
/// Measures the frame rate over updateInterval seconds of real time.
/// </summary>
public class FPSCounter : MonoBehaviour
{
	public float updateInterval = 0.5f;

	public float FramesPerSec { get; private set; }

	private int frames;
	private float elapsed;

	void Update()
	{
		frames++;
		elapsed += Time.unscaledDeltaTime;
		if(elapsed >= updateInterval)
		{
			FramesPerSec = frames / elapsed;
			frames = 0;
			elapsed = 0f;
		}
	}
}
