/*
 * Holds references to two labels, cap and val; no behaviour.
 */
using UnityEngine;

public class CalcHelper : MonoBehaviour {


	public UILabel cap,val;
	
}
