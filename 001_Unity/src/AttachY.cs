/*
 * Keeps this object's local X or Y at a fixed offset from another transform's, also in the editor.
 * The offset is captured on enable and whenever the inspector assigns a new attachTo, so the
 * object first stays where it is and then follows.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class AttachY : MonoBehaviour {
	public Transform attachTo;
	public float offset;
	Transform oldAttachTo;
	public AttachWhich axis = AttachWhich.YPos;
	void OnEnable()
	{
		UpdateOffset();
	}
	void Update()
	{
		if (attachTo != null)
		{
			Vector3 y = transform.localPosition;
			if (axis == AttachWhich.YPos)
				y.y = attachTo.localPosition.y + offset;
			if (axis == AttachWhich.XPos)
				y.x = attachTo.localPosition.x + offset;
			transform.localPosition = y;
		}
	}
	public void UpdateOffset()
	{
		if (attachTo != null)
		{
			if (axis == AttachWhich.XPos)
				offset = transform.localPosition.x - attachTo.localPosition.x ;
			if (axis == AttachWhich.YPos)
				offset = transform.localPosition.y - attachTo.localPosition.y ;
		}
	}
	void OnValidate()
	{
		if (attachTo != null) {
			
			if (oldAttachTo != attachTo)
			{
				UpdateOffset();
				oldAttachTo = attachTo;
			}
		}
	}
  public enum AttachWhich
  {
    XPos,
    YPos
  }
}
