/*
 * Toggles a free-flight camera with the toggleFreecam input. Turning it on hides the first UI root
 * and the camControl.bp object, spawns the FreeCamera prefab from Resources, and copies pose,
 * skybox and colour grading from the AdditionalCamera-tagged object onto the DaCam-tagged one,
 * enabling effects from quality level and the depth-of-field setting. Turning it off restores the
 * UI and bp, destroys the spawned instance and frees the cursor. cammodeactive records which of
 * the two states is current.
 */
using UnityEngine;

public class FreeCameraActivation : MonoBehaviour
{
	private bool cammodeactive;
	public GameObject dacam;
	public GameObject ui;

	void Update()
	{
		if (cInput.GetKeyDown("toggleFreecam"))
		{
			if (cammodeactive == true)
			{
				ui.SetActive(true);
				SceneManager._i.camControl.bp.gameObject.SetActive(true);
				Destroy(dacam);
				// Mouse look in the free camera may have locked and hidden the cursor.
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
				cammodeactive = false;

			}
			else if (cammodeactive == false)
			{

				var tmp = GameObject.FindGameObjectWithTag("AdditionalCamera");
				// The UI reference is taken anew from the first UIRoot each time, replacing any
				// value assigned in the inspector.
				ui = UIRoot.list[0].gameObject;
				ui.SetActive(false);
				SceneManager._i.camControl.bp.gameObject.SetActive(false);

				GameObject freecambody = (GameObject)Resources.Load("FreeCamera", typeof(GameObject)); //und spawnen unsern prefab
				dacam = (GameObject)Instantiate(freecambody);
				// The camera is found by tag after spawning; pose and effects are copied only when
				// both it and the AdditionalCamera object exist.
				var cam = GameObject.FindGameObjectWithTag("DaCam");
				if (cam != null && tmp != null)
				{
					cam.transform.position = tmp.transform.position;
					cam.transform.rotation = tmp.transform.rotation;

					int ql = QualitySettings.GetQualityLevel();

					bool dof = PersistentDataController.video.dof == 1;

					var t = cam.GetComponent("DepthOfField") as Behaviour;
					if (t != null)
					{
						t.enabled = dof;
					}

					t = cam.GetComponent("SSAOEffect") as Behaviour;
					if (t != null)
					{
						// SSAO needs quality level 2 or more; the post-effect antialiasing only
						// runs from level 1 when hardware antialiasing is off.
						t.enabled = ql >= 2;
					}

					t = cam.GetComponent("AntialiasingAsPostEffect") as Behaviour;
					if (t != null)
					{
						t.enabled = (ql >= 1 && QualitySettings.antiAliasing == 0);
					}

					Skybox skylab = cam.GetComponent<Skybox>();
					Skybox origin = tmp.GetComponent<Skybox>();
					// Without a source skybox the free camera's skybox is disabled rather than
					// left on its own material.
					if (skylab != null && origin != null)
					{
						skylab.enabled = true;
						skylab.material = origin.material;
					}
					else if (skylab != null)
					{
						skylab.enabled = false;
					}

					AmplifyColorEffect colorlab = cam.GetComponent<AmplifyColorEffect>();
					AmplifyColorEffect colororigin = tmp.GetComponent<AmplifyColorEffect>();
					if (colorlab != null && colororigin != null)
					{
						colorlab.LutTexture = colororigin.LutTexture;
						colorlab.enabled = colororigin.enabled;
					} 
					else if (colorlab != null)
					{
						colorlab.enabled = false;
					}
				}
				cammodeactive = true;
			}
		}
	}
}
