/*
 * Turns drag events into camera movement. A drag that starts while the screen is not locked moves
 * the scene camera opposite to the drag delta, scaled by DeltaFactor.
 */
using UnityEngine;

public class FallThroughHandler : MonoBehaviour {
    public float DeltaFactor = 0.2f;

    private bool dragging;
    private SceneCamControl scc;

    public void OnDragStart() {
        if (WindowMCP.ScreenLocked) return;
        dragging = true;
        scc = SceneManager._i.camControl;
    }
	
	public void OnDrag(Vector2 delta) {
        if (!dragging) return;
        
        delta *= -1;
        scc.MoveDirect(delta * DeltaFactor);
	}
	
	public void OnDragEnd() {
        dragging = false;
        scc = null;
	}
}
