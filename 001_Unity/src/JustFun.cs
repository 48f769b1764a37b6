/*
 * Toggles a driving mode on a key. It hides the first UI root and a camera child object, spawns
 * the "Vehicle" resource and lifts the object tagged DaCar three units above the camera. Pressing
 * again restores both and destroys the vehicle.
 */
using UnityEngine;

public class JustFun : MonoBehaviour
{
	bool vmodeactive;
	GameObject Veh;
	GameObject ui;

	void Update ()
	{
		if (cInput.GetKeyDown ("toggleVMode"))
		{
			if (vmodeactive)
			{
				ui.SetActive (true);
				SceneManager._i.camControl.bp.gameObject.SetActive (true);
				Destroy (Veh);
				vmodeactive = false;
			}
			else
			{
				ui = UIRoot.list [0].gameObject;
				ui.SetActive (false);
				SceneManager._i.camControl.bp.gameObject.SetActive (false);
				GameObject VehPre = (GameObject)Resources.Load ("Vehicle", typeof(GameObject));
				Veh = (GameObject)Instantiate (VehPre);
				GameObject DaCar = GameObject.FindGameObjectWithTag ("DaCar");
				if (DaCar != null)
				{
					DaCar.transform.position = SceneManager._i.camControl.transform.position + Vector3.up * 3;
				}
				vmodeactive = true;
			}
		}
	}
}
