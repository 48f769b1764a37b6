// Stand-in for Unity's Standard Assets character scripts: MouseLook (turns the object with the
// mouse) and CharacterMotor (moves the object in the direction its input asks for).
using UnityEngine;

public class MouseLook : MonoBehaviour
{
	public float sensitivityX = 15f;
	public float sensitivityY = 15f;
	public float minimumY = -60f;
	public float maximumY = 60f;

	float rotationY;

	// Yaw from the mouse's x movement, pitch (clamped) from its y movement.
	void Update()
	{
		float yaw = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
		rotationY = Mathf.Clamp(rotationY + Input.GetAxis("Mouse Y") * sensitivityY, minimumY, maximumY);
		transform.localEulerAngles = new Vector3(-rotationY, yaw, 0f);
	}
}

public class CharacterMotor : MonoBehaviour
{
	// Where the character should go (length 1 for full speed).
	public Vector3 inputMoveDirection = Vector3.zero;
	public float maxForwardSpeed = 3f;

	// No physics here: the object moves straight along the input direction.
	void Update()
	{
		Vector3 d = inputMoveDirection;
		if (d.sqrMagnitude > 1f) d = d.normalized;
		transform.position += d * (maxForwardSpeed * Time.deltaTime);
	}
}
