/*
 * Scrolls one renderer material's main texture offset each frame by per-second speeds, optionally
 * copying the same offset to its bump map so both move together.
 */
using UnityEngine;

public class AnimateTexOffset : MonoBehaviour {

	public int matId;

	public float speedPerSecondX;

	public float speedPerSecondY = 0.1f;

	public bool setBumpmap = true;

	private Material mat;

	// Use this for initialization
	void Start () {
		mat = this.GetComponent<Renderer>().materials[matId];
		if(mat == null)
		{
			this.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		var offset = mat.GetTextureOffset("_MainTex");

		// Scaling by deltaTime keeps the scroll speed independent of frame rate.
		offset.x+= speedPerSecondX*Time.deltaTime; offset.y+= speedPerSecondY*Time.deltaTime;

		mat.SetTextureOffset("_MainTex", offset);
		if(setBumpmap) mat.SetTextureOffset("_BumpMap", offset);
	}
}
