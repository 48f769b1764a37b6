/*
 * Flies the camera from keyboard input each frame. Arrow keys move on the horizontal plane along
 * the yaw only, WASD move along the full view direction, R/F or PageUp/PageDown move vertically,
 * and Home/End change the field of view. The right mouse button toggles MouseLook with cursor
 * locking, and Ctrl or Shift select other movement speeds and look sensitivities, with Shift
 * winning when both are held. When DOFCenter is set it is moved to whatever the view ray hits.
 */
using UnityEngine;

public class FreeFlightCameraControl : MonoBehaviour
{
	public Transform DOFCenter;
	public LayerMask DOFCollision;

	private Transform t;
	private MouseLook ml;
	private Camera thecam;

	/// <summary>
	/// Units per second: x is the normal speed, y is used with Shift and z with Ctrl; sensitivity
	/// follows the same layout.
	/// </summary>
	public Vector3 speed = new Vector3(100f, 400f, 25f);
	public Vector3 sensitivity = new Vector3(10, 10, 2);

	void OnEnable()
	{
		t = transform;
		ml = GetComponent<MouseLook>();
		thecam = GetComponent<Camera>();
		// Mouse look starts off on every enable until the right mouse button turns it on.
		ml.enabled = false;
	}

	void Update()
	{
		float squarespeed = speed.x;
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
		{
			squarespeed = speed.z;
		}
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			squarespeed = speed.y;
		}

		Quaternion tyaw = t.rotation;
		// Dropping pitch and roll keeps arrow-key movement level even when looking up or down.
		tyaw.eulerAngles = new Vector3(0, t.rotation.eulerAngles.y, 0);

		Vector3 fs = Vector3.zero;
		// Scaling by frame time makes speed frame-rate independent, e.g. 100 units/s at 0.02 s per
		// frame moves 2 units.
		squarespeed *= Time.deltaTime;
		if (Input.GetKey (KeyCode.UpArrow)) {
			fs += tyaw * Vector3.forward * squarespeed;
		}
		if (Input.GetKey (KeyCode.DownArrow)) {
			fs += tyaw * Vector3.forward * squarespeed * -1;
		}
		if (Input.GetKey (KeyCode.LeftArrow)) {
			fs += tyaw * Vector3.left * squarespeed;
		}
		if (Input.GetKey (KeyCode.RightArrow)) {
			fs += tyaw * Vector3.left * squarespeed * -1;
		}
		if (Input.GetKey(KeyCode.W))
		{
			fs += t.rotation * Vector3.forward * squarespeed;
		}
		if (Input.GetKey(KeyCode.S))
		{
			fs += t.rotation * Vector3.forward * squarespeed * -1;
		}
		if (Input.GetKey(KeyCode.A))
		{
			fs += t.rotation * Vector3.left * squarespeed;
		}
		if (Input.GetKey(KeyCode.D))
		{
			fs += t.rotation * Vector3.left * squarespeed * -1;
		}
		if (Input.GetKey(KeyCode.R) || Input.GetKey(KeyCode.PageUp))
		{
			fs += Vector3.up * squarespeed;
		}
		if (Input.GetKey(KeyCode.F) || Input.GetKey(KeyCode.PageDown))
		{
			fs += Vector3.down * squarespeed;
		}

		// Field of view changes at 25 degrees per second; the bound is checked before the step, so
		// it can pass 180 or 2 slightly.
		if (Input.GetKey(KeyCode.Home) && thecam.fieldOfView < 180)
		{
			thecam.fieldOfView += 25f * Time.deltaTime;
		}
		if (Input.GetKey(KeyCode.End) && thecam.fieldOfView > 2)
		{
			thecam.fieldOfView -= 25f * Time.deltaTime;
		}

		if (fs != Vector3.zero)
			t.position += fs;

		if (DOFCenter != null)
		{
			Ray cr = new Ray(t.position, t.rotation * Vector3.forward);
			RaycastHit inf;
			// Only the DOFCollision layers within 500 units count; on a miss DOFCenter keeps its
			// last position.
			if (Physics.Raycast(cr, out inf, 500, DOFCollision))
			{
				DOFCenter.position = inf.point;
			}
		}

		if (ml != null)
		{
			if (Input.GetMouseButtonDown(1))
			{
				ml.enabled = !ml.enabled;

				if (ml.enabled)
				{
					Cursor.lockState = CursorLockMode.Locked;
					Cursor.visible = false;
				}
				else
				{
					Cursor.lockState = CursorLockMode.None;
					Cursor.visible = true;
				}
			}

			float s = sensitivity.x;
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				s = sensitivity.z;
			}
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				s = sensitivity.y;
			}
			ml.sensitivityX = s;
			ml.sensitivityY = s;
		}
	}
}
