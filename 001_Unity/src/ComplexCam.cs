using UnityEngine;

/// <summary>
/// Empty behaviour; it has no effect on the scene.
/// </summary>
public class ComplexCam : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
