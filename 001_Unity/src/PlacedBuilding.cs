/*
 * Scene object for one placed unit or obstacle, linking the model object to its map icon, tooltip,
 * range display and breakdown, accident and construction effect objects. SetItem for a unit
 * subscribes UpdateVisibleState to the unit's OnTempStateChange, and eventLinked tracks that
 * subscription so OnDisable and OnEnable drop and restore it. BuildingPlacement drives placement
 * through UpdatePosition, RotateBuilding and the CheckPlacementValid methods, which raycast a grid
 * under the footprint. Clicks and hover are routed to BuildingPlacement and the tooltips, and the
 * material methods swap or tint renderers outside skipOverrideLayers.
 */
using UnityEngine;
using System.Collections.Generic;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Unit;
using IndustryModel.Tool;

public class PlacedBuilding : MonoBehaviour, IVisibleUnit 
{
	[System.NonSerialized]
	[HideInInspector]
	public SingleUnit unit;

	[System.NonSerialized]
	[HideInInspector]
	public CompanySite.Obstacle obstacle;

	public GameObject colliderParent;

	public Material overrideMaterial;

	public UIEventTrigger eventTrigger;

    public TooltipForward ttForward;

	public KGFMapIcon mapicon;

    public RangeDisplay range;

    /// <summary>
    /// Display-only copy: Start adds no click or tooltip hooks, turns the state effects off and can
    /// move child layers to showLayerID.
    /// </summary>
    public bool ShowMode = false;

    /// <summary>
    /// Filled by SaveMaterials and emptied by RestoreMaterials, which must not run first.
    /// </summary>
    private Dictionary<Renderer, List<Material>> originalMat;

	public LayerMask skipOverrideLayers;

	public BuildingTooltip tt;

	public GameObject breakdown;
    public GameObject accident;
    public GameObject construction;

    /// <summary>
    /// -1 leaves child layers unchanged.
    /// </summary>
    public int showLayerID = -1;

    public void SetItem(SingleUnit su)
    {
        // Drops the old unit's subscription first, so a replaced unit no longer calls back into
        // this object.
        if (unit != null && eventLinked)
        {
            unit.OnTempStateChange -= UpdateVisibleState;
            eventLinked = false;
        }
        unit = su;
        if (mapicon == null)
            mapicon = GetComponentInChildren<KGFMapIcon>();
        if (mapicon != null)
        {
            if (unit != null)
            {
                Resource res = unit.MainProductionResource;
                // The icon texture path is built from the resource's enum name.
                mapicon.SetTextureIcon(Resources.Load("Icons/res_" + res, typeof(Texture2D)) as Texture2D);
                UpdateVisibleState();
                unit.OnTempStateChange += UpdateVisibleState;
                eventLinked = true;
            }
            else
            {
                // Without a unit there is no icon to show, so the map icon component is removed.
                Destroy(mapicon);
            }
        }
    }
    private bool eventLinked = false;

    void OnDisable()
    {
        if (unit != null && eventLinked)
        {
            unit.OnTempStateChange -= UpdateVisibleState;
            eventLinked = false;
        }
    }
    void OnEnable()
    {
        if (unit != null && !eventLinked)
        {
            unit.OnTempStateChange += UpdateVisibleState;
            eventLinked = true;
        }
    }

    private void SafeActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    /// <summary>
    /// Shows the object only when sname equals one of the listed states; an empty list hides it.
    /// </summary>
    private void CheckActivate(GameObject go, string sname, string[] states)
    {
        bool activate = false;
        foreach (string chkstate in states)
        {
            if (sname == chkstate)
            {
                activate = true;
                break;
            }
        }
        SafeActive(go, activate);
    }
    public void UpdateVisibleState()
    {
        if (tt != null)
        {
            tt.UpdateUnitData();
        }
        // Needs unit to be set; within this class it is called only when a unit is present.
        if (unit.IsOperational)
        {
            SafeActive(breakdown, false);
            SafeActive(accident, false);
            SafeActive(construction, false);
        }
        else
        {
            UnitState us = unit.InoperationalState;
            CheckActivate(breakdown, us.Name, SingleUnit.breakdownState);
            CheckActivate(accident, us.Name, SingleUnit.accidentState);
            CheckActivate(construction, us.Name, SingleUnit.constructionState);
        }
    }

    private void ForceStatesOff()
    {
        SafeActive(breakdown, false);
        SafeActive(accident, false);
        SafeActive(construction, false);
    }

	public bool IsObstacle
	{
		get
		{
			return obstacleSet;
		}
	}

	private bool obstacleSet = false;

	/// <summary>
	/// An obstacle replaces the unit and gets no map icon.
	/// </summary>
	public void SetItem(CompanySite.Obstacle obs)
	{
		obstacle = obs;
		obstacleSet = true;
	    unit = null;
        if (mapicon == null)
            mapicon = GetComponentInChildren<KGFMapIcon>();
        if (mapicon != null)
        {
            Destroy(mapicon);
        }
	}

    /// <summary>
    /// Recurses through all descendants but changes only those still on layer 0; the root keeps its
    /// layer, and children below a non-default child are still visited.
    /// </summary>
    private void SetLayeridRec(Transform p, int id)
    {
        for (int i = 0; i < p.childCount; i++)
        {
            Transform subt = p.GetChild(i);
            if (subt.gameObject.layer == 0)
                subt.gameObject.layer = id;
            SetLayeridRec(subt, id);
        }
    }

    void Start()
	{
		if (!ShowMode)
		{
			EventDelegate.Add(eventTrigger.onClick, HandleClick);
			EventDelegate.Add(ttForward.onTooltip, HandleTooltip);
			CraftyKGFMapIcon ckgfMapIcon = GetComponentInChildren<CraftyKGFMapIcon>();
			if (ckgfMapIcon != null)
			{
				ckgfMapIcon.enabled = true;
			}
		}
		else
		{
            ForceStatesOff();
            if (showLayerID != -1)
            {
                SetLayeridRec(transform, showLayerID);
            }
        }
	}

	private void HandleClick()
	{
		if (unit != null)
			Debug.Log("Object clicked: " + name + " (" + unit + ")");
		else
			Debug.Log("Obstacle clicked: " + name);

		BuildingPlacement bp = BuildingPlacement.bp;
		// NGUI reports -1 for the left mouse button and -2 for the right: left places or selects,
		// right rotates during placement.
		if (UICamera.currentTouchID == -1)
		{
			if (WindowMCP.ScreenLocked)
			{
				return;
			}
			if (bp.placementActive)
			{
				bp.FinalizePlacement();
			}
			else
			{
				bp.BuildingClicked(this);
			}
		}
		else if (UICamera.currentTouchID == -2 && bp.placementActive)
		{
			bp.RotateBuilding();
		}
	}

	private void HandleTooltip()
	{
	    if (tt != null)
	    {
            // TooltipForward.over holds the current hover state sent with this event.
            if (TooltipForward.over && !WindowMCP.ScreenLocked)
            {
                tt.Show();
            }
            else
            {
                tt.Hide();
            }
	    }
	    else if (unit != null)
		{
			Debug.LogWarning("No TT defined for " + name + " and Action " + TooltipForward.over, this);
		}
		else if (obstacleSet)
		{
			if (TooltipForward.over && !WindowMCP.ScreenLocked)
			{
				UICraftyTooltip.ShowSimpleText(Loca.Get((!obstacle.IsBig) ? "tooltip_obstacle" : "tooltip_bigobstacle", new string[0]));
			}
			else
			{
				UICraftyTooltip.HideTooltip();
			}
		}
	}


	[ContextMenu("Save Materials")]
	public void SaveMaterials() {
		Renderer[] allRends = GetComponentsInChildren<Renderer>();
		originalMat = new Dictionary<Renderer, List<Material>>();
		int mats = 0;
		foreach (Renderer r in allRends) {
			// Skips renderers whose layer bit is set in the mask; a renderer on layer 8 is tested
			// against bit value 256.
			if (((1 << r.gameObject.layer) & skipOverrideLayers.value) > 0) continue;
			List<Material> l = new List<Material>();
			l.AddRange(r.materials);
			mats += r.materials.Length;
			originalMat.Add(r, l);
		}
	}

	[ContextMenu("Restore Materials")]
	public void RestoreMaterials() {
		// Puts the saved arrays back, then clears the store so a second restore changes nothing.
		foreach (var i in originalMat) {
			i.Key.materials = i.Value.ToArray();
		}
		originalMat.Clear();
		overrideMaterial = null;
	}

	[ContextMenu("Set New Material")]
	public void SetMaterialDebug() {
		SetMaterial(overrideMaterial);
	}

	public void SetMaterial(Material newmat) {
		overrideMaterial = newmat;
		Renderer[] allRends = GetComponentsInChildren<Renderer>();
		int mats = 0;
		foreach (Renderer r in allRends) {
			if (((1 << r.gameObject.layer) & skipOverrideLayers.value) > 0) continue;
			Material[] m = new Material[r.materials.Length];
			for (int i = 0; i < r.materials.Length; ++i) {
				m[i] = newmat;
				mats++;
			}
			r.materials = m;
		}
	}

	public void SetColor(Color c) {
		Renderer[] allRends = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in allRends) {
			if (((1 << r.gameObject.layer) & skipOverrideLayers.value) > 0) continue;
			// Tints each material in this renderer's array in place, then assigns the array back.
			Material[] m = r.materials;
			for (int i = 0; i < r.materials.Length; ++i) {
				m[i].color = c;
			}
			r.materials = m;
		}
	}

	public bool CheckPlacementValidPositionBounds(LayerMask valid, LayerMask blocked, Vector3 pos, BuildingPlacement.BoundsStore bstore)
	{
	    // Uses the rotated bounds from the store and moves them so their center sits delta away
	    // from the new position.
	    Bounds b = bstore.boundsrot;
		b.center = pos + bstore.delta;
		return CheckPlacementValidBounds(valid, blocked, b);
	}

	public bool CheckPlacementValidPosition(LayerMask valid, LayerMask blocked, Vector3 pos)
	{
		// Merges all box colliders, inactive ones included, into one box; at least one collider is
		// required because the first seeds the bounds.
		BoxCollider[] boxCols = colliderParent.GetComponentsInChildren<BoxCollider>(true);
		Bounds bounds = boxCols[0].bounds;
		for (int i = 1; i < boxCols.Length; i++)
		{
			bounds.Encapsulate(boxCols[i].bounds);
		}
		// delta is the offset from the pivot to the box center, which keeps the box in the same
		// place relative to the building when it moves to pos.
		Vector3 delta = bounds.center - transform.position;
		bounds.center = pos + delta;
		return CheckPlacementValidBounds(valid, blocked, bounds);
	}

    public bool CheckPlacementValid(LayerMask valid, LayerMask blocked)
	{
		BoxCollider[] boxCols = colliderParent.GetComponentsInChildren<BoxCollider>(true);
		Bounds bounds = boxCols[0].bounds;
		for (int i = 1; i < boxCols.Length; i++)
		{
			bounds.Encapsulate(boxCols[i].bounds);
		}
		return CheckPlacementValidBounds(valid, blocked, bounds);
	}

	/// <summary>
	/// Casts an 11 by 11 grid of downward rays, edges included; a box 20 wide has rays every 2
	/// units along x. Each ray starts 15 above colliderParent and runs 30, so it must hit a valid
	/// layer and no blocked layer, and the first failure ends the search. The building's own
	/// colliders are switched off during the casts. Debug lines stay for 15 s: white outline, green
	/// pass, blue no ground, red blocked.
	/// </summary>
	private bool CheckPlacementValidBounds(LayerMask valid, LayerMask blocked, Bounds b)
	{
		float rayLen = 15f;
		float traceLen = rayLen + 15f;
		float offset = colliderParent.transform.position.y + rayLen;
		colliderParent.SetActive(false);
		bool valid2 = true;
		float stepx = b.size.x / 10f;
		float stepz = b.size.z / 10f;
		float drawtimer = 15f;
		Debug.DrawLine(new Vector3(b.min.x, b.center.y, b.min.z), new Vector3(b.min.x, b.center.y, b.max.z), Color.white, drawtimer);
		Debug.DrawLine(new Vector3(b.min.x, b.center.y, b.min.z), new Vector3(b.max.x, b.center.y, b.min.z), Color.white, drawtimer);
		Debug.DrawLine(new Vector3(b.max.x, b.center.y, b.max.z), new Vector3(b.min.x, b.center.y, b.max.z), Color.white, drawtimer);
		Debug.DrawLine(new Vector3(b.max.x, b.center.y, b.max.z), new Vector3(b.max.x, b.center.y, b.min.z), Color.white, drawtimer);
		float x = b.min.x;
		for (int j = 0; j <= 10; j++)
		{
			x = b.min.x + stepx * j;
			float z = b.min.z;
			for (int i = 0; i <= 10; i++)
			{
				z = b.min.z + stepz * i;
				Vector3 origin = new Vector3(x, offset, z);
				Ray r = new Ray(origin, Vector3.down);
				if (!Physics.Raycast(r, traceLen, valid))
				{
					Debug.DrawLine(r.origin, r.origin + r.direction * traceLen, Color.blue, drawtimer);
					valid2 = false;
					break;
				}
				if (Physics.Raycast(r, traceLen, blocked))
				{
					Debug.DrawLine(r.origin, r.origin + r.direction * traceLen, Color.red, drawtimer);
					valid2 = false;
					break;
				}
				Debug.DrawLine(r.origin, r.origin + r.direction * traceLen, Color.green, drawtimer);
			}
			if (!valid2)
				break;
		}
		colliderParent.SetActive(true);
		return valid2;
	}

    private SingleUnit.Vector3 Vector2SUVec(Vector3 v)
    {
        return new SingleUnit.Vector3(v.x, v.y, v.z);
    }

    public void ShowRange()
    {
        if (range != null && unit != null)
        {
            range.Show(unit.MainProductionValue.val);
        }
    }

    public void HideRange()
    {
        if (range != null)
            range.Hide();
    }

    void Update()
    {
        // Only the building being placed turns it, so one press turns it once.
        if (BuildingPlacement.bp.placementActive && BuildingPlacement.bp.Placing == this)
        {
            // ControllerButton is false in mouse mode, so this covers the gamepad; mouse rotation
            // comes through the right click in HandleClick.
            if (InputControl.ControllerButton("ControllerRotateBuilding"))
            {
                BuildingPlacement.bp.RotateBuilding();
            }
        }
    }
	/// <summary>
	/// Called with finalpos false while the building follows the pointer and true once it is set
	/// down.
	/// </summary>
	public void UpdatePosition(Vector3 pos, CompanySite cs, bool finalpos = false)
	{
		if (unit != null)
		{
			// Efficiency at the new position is stored on collection buildings other than "hq".
			if (unit.CommodityID != "hq" && unit.MainProductionResource == Resource.collection && unit is Building )
			{
				(unit as Building).Efficiency = cs.GetEfficiencyAtPosition(pos.x, pos.z);
			}
			unit.position = Vector2SUVec(pos);
			if (finalpos)
			{
				HideRange();
                UpdateVisibleState();
            }
            else
			{
				ShowRange();
			    // While dragging, the state effects stay off; the final call turns them back on
			    // through UpdateVisibleState.
			    ForceStatesOff();
            }
        }
		else
		{
			obstacle.position = Vector2SUVec(pos);
		}
	    if (tt != null)
	    {
            if (finalpos)
            {
                tt.FinalizePlacement();
            }
            else
            {
                tt.UpdatePlacement(cs);
            }
        }
	}
	public void DestroyUnit() {
	    // Unity's Destroy takes effect later in the frame, so the tooltip can still be unlinked
	    // afterwards.
	    Destroy(gameObject);
		if (tt != null)
		{
			BuildMode.UnlinkTooltip(tt);
		}
	}
}
