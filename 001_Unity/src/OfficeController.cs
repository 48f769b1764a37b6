/*
 * Shows one office at a time: setting CurrentOffice activates that entry of offices and
 * deactivates all the others.
 */
using UnityEngine;

public class OfficeController : MonoBehaviour {

	public GameObject[] offices;
	private int coff = -1;
	
	void Start () {
		
	}
	
	public int CurrentOffice { 
        get { return coff; }
        set {
			if (value>=offices.Length) value = 0;
			for (int i=0;i<offices.Length;i++)
				offices[i].SetActive(i==value);
			coff = value;
        }
	}
}
