/*
 * Editor helper: ticking updateCraftyPathList refills pathList from children, including inactive
 * ones, and each inspector change pushes debugPosition to every listed path and revalidates it.
 */
using UnityEngine;

public class DebugCraftyPathAnim : MonoBehaviour {
	public AnimateCraftyPath[] pathList;
	public bool updateCraftyPathList = false;
	[Range(0,100)]
	public float debugPosition;

	void OnValidate () {
		if ( updateCraftyPathList ) {
			updateCraftyPathList = false;
			pathList = GetComponentsInChildren<AnimateCraftyPath>(true);
		}
		if ( pathList != null && pathList.Length > 0 ) {
			foreach ( AnimateCraftyPath cp in pathList ) {
				cp.pathPosition = debugPosition;
				cp.OnValidate();
			}
		}
	}
}
