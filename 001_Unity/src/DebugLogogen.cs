/*
 * Builds a random logo and hands it to the logo generator each time the linked button is clicked.
 * Start registers the handler, replacing any existing click handlers on the button.
 */
using System;
using UnityEngine;
using IndustryModel.Data;

public class DebugLogogen : MonoBehaviour {

    public LogoGenerator logogen;
    public UIButton bt;

	// Use this for initialization
	void Start () {
        EventDelegate.Set(bt.onClick, GenerateLogo);	
	}

    void GenerateLogo() {
        var l = new Logo();
        
        // Random.value times 12, floored and formatted with D2, gives one part number shared by
        // all three parts, so 7 becomes "07".
        var partid = string.Format("{0:D2}", Mathf.FloorToInt(UnityEngine.Random.value * 12f));
        l.part1 = "logo1_" + partid;
        l.part2= "logo2_" + partid;
        l.part3= "logo3_" + partid;
        // Using 11.99 keeps the floored colour index at 11 or below even when Random.value returns
        // 1.
        l.part1col= Mathf.FloorToInt(UnityEngine.Random.value * 11.99f);
        l.part2col= Mathf.FloorToInt(UnityEngine.Random.value * 11.99f);
        l.part3col= Mathf.FloorToInt(UnityEngine.Random.value * 11.99f);

        logogen.UpdateCompanyLogo(l);

    }
}
