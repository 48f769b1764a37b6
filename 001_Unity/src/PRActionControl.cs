/*
 * Holds the inspector references for one action entry, with no logic of its own.
 */
using UnityEngine;
using IndustryModel.Data;
using IndustryModel.Tool;

public class PRActionControl : MonoBehaviour
{
	public NumberInput niValue;
	public Translate minValue;

	public Translate effectData;
	public Translate effectData2;

	public ShowCustomTooltip ttData;
}
