/*
 * Shows one unit model at a time in front of a dedicated preview camera. A prefab is loaded from
 * Resources the first time its id is requested, and later requests reuse the instance by name.
 * Showing an id activates only the instance with that name and deactivates all others. A per-id
 * offset table then moves distanceParent so the model sits at a suitable distance, with a default
 * for unknown ids. The camera is switched on and off separately through SetActive.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitCamControl : MonoBehaviour {
    public Camera cam;
    public GameObject parentObject;
    public Transform distanceParent;

    /// <summary>
    /// Holds every instance ShowUnit has created, each named after its id. Entries are only added
    /// here, so each id is loaded at most once.
    /// </summary>
    private List<GameObject> UnitList = new List<GameObject>();
    /// <summary>
    /// Built on the first ShowUnit call. It maps a model id to the local position of
    /// distanceParent: x is always 0, y is a vertical shift and z is the distance.
    /// </summary>
    private Dictionary<string, Vector3> idToPos;

    private void InitIdToPos() {
        // A duplicate key in this initializer throws when the dictionary is built.
        idToPos = new Dictionary<string, Vector3> {
	        // P1 Stuff
	        { "prospect_01", new Vector3 { z = 60, y = -5, x = 0 } }, { "prospect_02", new Vector3 { z = 60, y = -5, x = 0 } }, 

	        // P2 Stuff
	        { "pumpe_01", new Vector3 { z = 40, y = -3, x = 0 } },  { "pumpe_02", new Vector3 { z = 35, y = -3, x = 0 } }, { "pumpe_03", new Vector3 { z = 38, y = -3, x = 0 } }, 

	        // P3 Stuff
	        { "prodtank_01", new Vector3 { z = 65, y = 0, x = 0 } }, { "prodtank_02", new Vector3 { z = 80, y = -10, x = 0 } }, { "prodtank_03", new Vector3 { z = 90, y = 0, x = 0 } }, 

	        // P4 stuff
	        { "logistik_01", new Vector3 { z = 60, y = 0, x = 0 } }, { "logistik_02", new Vector3 { z = 65, y = 0, x = 0 } }, 

        
	        { "logistik_03", new Vector3 { z = 84, y = 0, x = 0 } }, { "tank_01", new Vector3 { z = 40, y = 0, x = 0 } }, 
        

	        { "tank_02", new Vector3 { z = 60, y = 0, x = 0 } }, { "tank_03", new Vector3 { z = 80, y = 0, x = 0 } }, 

	        // P5 Stuff
	        { "wartung_01", new Vector3 { z = 90, y = 0, x = 0 } }, { "wartung_02", new Vector3 { z = 75, y = 0, x = 0 } }, { "wartung_03", new Vector3 { z = 70, y = 0, x = 0 } }, 

	        // P6 stuff
	        { "sicher_01", new Vector3 { z = 68, y = 0, x = 0 } }, { "sicher_02", new Vector3 { z = 70, y = 0, x = 0 } }, { "sicher_03", new Vector3 { z = 90, y = 0, x = 0 } }, 

	        // OTHERS
	        { "building-01", new Vector3 { z = 130, y = -10, x = 0 } },
	        { "building-02", new Vector3 { z = 280, y = -15, x = 0 } },

	        { "building-03", new Vector3 { z = 120, y = 0, x = 0 } },
	        { "building-04", new Vector3 { z = 180, y = -30, x = 0 } },

	        { "building-05", new Vector3 { z = 120, y = 0, x = 0 } },
	        { "building-06", new Vector3 { z = 277, y = -15, x = 0 } },

	        { "building-07", new Vector3 { z = 300, y = -40, x = 0 } },
	        { "building-08", new Vector3 { z = 137, y = 0, x = 0 } },

	        { "building-09", new Vector3 { z = 277, y = -30, x = 0 } },

	        { "building-10", new Vector3 { z = 150, y = -10, x = 0 } },
	        { "building-11", new Vector3 { z = 140, y = -10, x = 0 } },

	        { "building-12", new Vector3 { z = 280, y = -30, x = 0 } },

	        { "building-13", new Vector3 { z = 170, y = -30, x = 0 } },
        
	        { "building-14", new Vector3 { z = 195, y = 0, x = 0 } },
	        { "building-15", new Vector3 { z = 175, y = -30, x = 0 } }

        };
    }

    public void ShowUnit(string id, bool isHQ = false) {
        if (idToPos == null)
            InitIdToPos();



        GameObject target = null;

        // Goes through all cached instances, so switching from tank_01 to tank_02 hides the first.
        // If no name matches, every instance ends up hidden.
        for (int i = 0; i < UnitList.Count; i++) {
            UnitList[i].SetActive(UnitList[i].name == id);
            if (UnitList[i].name == id)
                target = UnitList[i];
        }


        if (target == null) {
            // HQ models come from the UnitsHQ folder and others from Units, for example
            // Units/pumpe_01. The id must match the prefab name.
            GameObject goUnit = Resources.Load<GameObject>((isHQ ? "UnitsHQ" : "Units") + "/" + id);
            if (goUnit != null) {
                GameObject ngoUnit = NGUITools.AddChild(parentObject, goUnit);
                var pb = ngoUnit.GetComponent<PlacedBuilding>();
                // Placed buildings are put into show mode and drawn on the layer of parentObject,
                // so the preview camera can render them.
                if (pb != null) {
                    pb.ShowMode = true;
                    pb.showLayerID = parentObject.layer;
                }

                ngoUnit.SetActive(true);
                // The lookup loop matches on this name, so later calls reuse the instance.
                ngoUnit.name = id;
                UnitList.Add(ngoUnit);
                target = ngoUnit;
            }

        }
        if (target == null) {
            Debug.LogWarning("failed to display " + (isHQ ? "UnitHQ " : "Unit ") + id);
        } else {
            Vector3 pos;
            // An id that is missing from the table falls back to 100 units straight ahead.
            if (!idToPos.TryGetValue(id, out pos))
                pos = new Vector3(0, 0, 100);
            distanceParent.localPosition = pos;
        }
    }

    public void SetActive(bool ac) {
        cam.enabled = ac;
    }
}
