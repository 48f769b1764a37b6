using UnityEngine;

/// <summary>
/// Marks a data point on a curve of the trade accounts (TradeAccountCurves.datapoints).
/// </summary>
public class PriceCurvePos : MonoBehaviour
{
}
