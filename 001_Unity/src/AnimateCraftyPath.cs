using UnityEngine;

public class AnimateCraftyPath : MonoBehaviour {

	public CraftyPath path;

	public Transform lookatTarget;

	public float duration;

	[Range(0.0f, 100.0f)]
	[Header("Debugging")]
	public float pathPosition;

	[Tooltip("Use when changing the path to update in the editor")]
	public bool updatePath;
	public bool debugInPlay = false;
	private CatMullSpline pathResolver;

	// Use this for initialization
	void Start () {
		if(path == null)
		{
			this.enabled = false;
			return;
		}
		pathResolver = new CatMullSpline(path.nodes, true);
	}
	
	void SetPosition()
	{
		// getPoint expects a 0-1 fraction, while pathPosition is a 0-100 percentage.
		if(pathResolver != null)
		{
			this.transform.position = pathResolver.getPoint(pathPosition/100);
		}

		if(lookatTarget != null)
		{
			this.transform.LookAt(lookatTarget.position);
		}
	}

	// Update is called once per frame
	void Update () {
	
		// Percent of the loop covered this frame. For example, duration 10 and deltaTime 0.02 add
		// 0.2, so one lap takes 10 seconds.
		var expectedMod = (((Time.deltaTime/duration)*100));
		if(expectedMod > 0)
		{
			pathPosition+= expectedMod;
			// Overshoot is dropped and the lap restarts exactly at 0.
			if(pathPosition > 100.0f) pathPosition = 0;

			SetPosition();
		}
	}

	public void OnValidate()
	{
		// Outside play mode (or with debugInPlay), inspector edits reposition the object
		// immediately.
		if(!Application.isPlaying || debugInPlay)
		{
			//button does not exist so it'll only update one time when it's set to true
			if(updatePath && path != null)
			{
				updatePath = false;
				pathResolver = new CatMullSpline(path.nodes, true);
			}
			SetPosition();
		}
	}
}
