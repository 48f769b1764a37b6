// Stand-in for Graph Maker (the WMG chart asset). Nothing is drawn here: graphs keep their axis
// settings and labels, series keep their points and names, the tooltip keeps its text function.
using System.Collections.Generic;
using UnityEngine;

public class WMG_Axis_Graph : MonoBehaviour
{
	public float xAxisLength = 500f;
	public float yAxisLength = 300f;
	public float xAxisMinValue;
	public float xAxisMaxValue = 10f;
	public float yAxisMinValue;
	public float yAxisMaxValue = 10f;
	public List<string> xAxisLabels = new List<string>();

	[SerializeField] GameObject mXAxis, mXAxisTicks;
	[SerializeField] WMG_Graph_Tooltip mTooltip;

	// The graph's parts; a graph made in code gets them (child objects, a tooltip on the graph) when first asked.
	public GameObject xAxis { get { return Part(ref mXAxis, "xAxis"); } set { mXAxis = value; } }
	public GameObject xAxisTicks { get { return Part(ref mXAxisTicks, "xAxisTicks"); } set { mXAxisTicks = value; } }
	public WMG_Graph_Tooltip theTooltip
	{
		get
		{
			if (mTooltip == null)
			{
				WMG_Graph_Tooltip[] t = GetComponents<WMG_Graph_Tooltip>();
				mTooltip = t.Length > 0 ? t[0] : gameObject.AddComponent<WMG_Graph_Tooltip>();
			}
			return mTooltip;
		}
		set { mTooltip = value; }
	}

	GameObject Part(ref GameObject part, string name)
	{
		if (part == null)
		{
			part = new GameObject(name);
			part.layer = gameObject.layer;
			part.transform.SetParent(transform, false);
		}
		return part;
	}
}

public class WMG_Series : MonoBehaviour
{
	public string seriesName = "";
	public List<Vector2> pointValues = new List<Vector2>();
}

public class WMG_Graph_Tooltip : MonoBehaviour
{
	// The text shown for a point of a series.
	public delegate string GetTooltipText(string seriesName, Vector2 pointValue);

	public GetTooltipText getTooltipText;
}
