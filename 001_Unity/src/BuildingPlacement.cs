/*
 * Places building models on a terrain and keeps the list of models placed for one company site.
 * InitializeScene runs once per scene: it generates or rebuilds random obstacles, builds the
 * efficiency heatmap, then spawns every saved unit with a pooled tooltip and checks where it
 * stands. Interactive placement starts with SpawnBuilding or MoveBuilding, which fill the shared
 * current, ctrans and pb fields. Update then snaps the model to a grid under the mouse and colours
 * it by validity, until FinalizePlacement or CancelPlacement ends it and reports through callback.
 * Clicks on placed models lead to the unit view, to moving, or to obstacle removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Scenario;
using IndustryModel.Setup;
using IndustryModel.Tool;
using IndustryModel.Unit;
using UnityEngine;

public class BuildingPlacement : MonoBehaviour
{
    /// <summary>
    /// Filled in Start from terrcoll; GetElevation needs it together with terrainPos.
    /// </summary>
    private TerrainData terrain;

    public TerrainCollider terrcoll;
    public Collider obstacleValidArea;
    public LayerMask obstacles;
    public LayerMask validTerrain;
    public Material placementMaterial;
    public Color okColor;
    public Color deniedColor;
    public GameObject bldPrefab;
    public GameObject placementParent;
    public Camera cam;

    public bool placementActive = false;
    public bool debugSpawn = false;
    public bool debugClick = false;
    /// <summary>
    /// Grid size in world units for GetStepped, which snaps both mouse and random obstacle
    /// positions.
    /// </summary>
    public float stepWidth = 5;
    public float slowStep;

    public delegate void PlacementDone(bool success);

    /// <summary>
    /// Called with true by FinalizePlacement and with false by CancelPlacement.
    /// </summary>
    public PlacementDone callback;

    public KGFMapSystem minimap;
    public bool SceneInitDone = false;

    private string msg = string.Empty;

    /// <summary>
    /// current, ctrans and pb describe the one model under placement; PlacementInit sets them and
    /// FinalizePlacement or CancelPlacement clears them.
    /// </summary>
    private GameObject current;
    private Transform ctrans;
    [NonSerialized]
    private PlacedBuilding pb;
    /// <summary>
    /// The building being placed, while placementActive.
    /// </summary>
    public PlacedBuilding Placing { get { return pb; } }

    private Vector3 terrainPos;
    private Vector3 hitPoint;
    /// <summary>
    /// Result of the last CheckPlacementValid during placement; FinalizePlacement only commits when
    /// it is true.
    /// </summary>
    private bool isValidPosition;

    /// <summary>
    /// cc and ccs are set by InitializeScene; most methods below read ccs for obstacles and
    /// efficiency.
    /// </summary>
    [NonSerialized]
    private Company cc;
    [NonSerialized]
    private CompanySite ccs;
    [NonSerialized]
    private List<PlacedBuilding> placedBuildings;

    /// <summary>
    /// One obstacle kind; caption is the key used to find it again when saved obstacles are
    /// rebuilt.
    /// </summary>
    [Serializable]
    public struct BldObstacle
    {
        public string caption;
        public GameObject prefab;
        public bool isBig;
    }

    /// <summary>
    /// Cached combined collider bounds of one obstacle kind at one of four rotations, plus the
    /// offset of the bounds centre from the object's position.
    /// </summary>
    public struct BoundsStore
    {
        public Bounds boundsrot;
        public Vector3 delta;
    }

    public BldObstacle[] varObstacles;
    /// <summary>
    /// Static handle to the active instance, set in OnEnable.
    /// </summary>
    public static BuildingPlacement bp;

    // overall setup and initialization
    private void Start()
    {
        terrainPos = terrcoll.transform.position;
        terrain = terrcoll.terrainData;
        ccs = null;
    }

    private void OnEnable()
    {
        // Destroyed models compare equal to null in Unity, so they are pruned here; the index only
        // advances when nothing was removed.
        bp = this;
        if (placedBuildings != null)
        {
            int i = 0;
            while (i < placedBuildings.Count)
            {
                if (placedBuildings[i] == null)
                {
                    placedBuildings.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }

    // reconnects the building tooltips to the placed buildings
    public void ReconnectTooltips(GOPool gp)
    {
        GlobalTools.LogInfo("bp.ReconnectTT: starting");
        if (placedBuildings != null)
        {
            // All pooled tooltips are returned first, then one is taken per non-obstacle building,
            // so obstacles end up without a tooltip.
            gp.DeactivateAll();
            int i = 0;
            GlobalTools.LogInfo("bp.ReconnectTT: Working " + placedBuildings.Count + " buildings");
            while (i < placedBuildings.Count)
            {
                try
                {
                    PlacedBuilding pb = placedBuildings[i];
                    if (pb == null)
                    {
                        // The index stays the same after RemoveAt because the next entry has moved
                        // into this slot.
                        placedBuildings.RemoveAt(i);
                        continue;
                    }
                    if (!pb.IsObstacle)
                    {
                        GameObject tooltip = gp.GetSingleElement();
                        BuildingTooltip bu = tooltip.GetComponent<BuildingTooltip>();
                        bu.Connect(pb);
                    }
                }
                catch (Exception ex)
                {
                    // A failure for one building is logged and the loop carries on; the logging
                    // has its own try because it reads the same entry again.
                    try
                    {
                        if (placedBuildings[i] != null)
                        {
                            GlobalTools.LogError("ReconnectTT: Error " + ex.Message + " reconnecting Tooltips with placedBuilding " + placedBuildings[i] + ", name = " + placedBuildings[i].name + "\n" + ex.StackTrace);
                        }
                        else
                        {
                            GlobalTools.LogError("ReconnectTT: Error " + ex.Message + " reconnecting Tooltips with placedBuilding, pb is null!\n" + ex.StackTrace);
                        }
                    }
                    catch (Exception ex2)
                    {
                        GlobalTools.LogError("ReconnectTT: Error " + ex2.Message + " catching " + ex.Message);
                    }
                }
                i++;
            }
        }
    }

    // debug: spawns the default building prefab for placement
    [ContextMenu("Spawn")]
    public void SpawnBuilding()
    {
        SpawnBuilding(bldPrefab, new SingleUnit(), null);
    }

    public void SpawnBuilding(GameObject prefab, SingleUnit su, GameObject tooltip)
    {
        // Only one placement runs at a time; a second request is ignored.
        if (placementActive)
            return;

        current = NGUITools.AddChild(placementParent, prefab);
        PlacementInit(su, tooltip);
    }

    public void MoveBuilding(GameObject which)
    {
        if (placementActive)
            return;

        current = which;
        PlacementInit(null, null);
    }

    private void PlacementInit(SingleUnit su, GameObject tooltip)
    {
        // Works on current, which the caller set; the model starts at the placement parent's
        // position until Update moves it.
        ctrans = current.transform;
        ctrans.position = placementParent.transform.position;
        pb = current.GetComponent<PlacedBuilding>();
        // A moved building already has its unit and tooltip, so callers pass null for both and
        // only new spawns are connected.
        if (su != null && tooltip != null)
        {
            pb.SetItem(su);
            su.placedModel = pb;
            BuildingTooltip but = tooltip.GetComponent<BuildingTooltip>();
            but.Connect(pb);
        }

        // Materials are saved before swapping in the placement material so that FinalizePlacement
        // can restore them.
        pb.SaveMaterials();
        pb.SetMaterial(placementMaterial);
        isValidPosition = false;
        placementActive = true;
        if (HeatMapParent != null) { HeatMapParent.SetActive(true); }
    }

    public GameObject HeatMapParent;

    /// <summary>
    /// Rounds to the nearest multiple of stepWidth, e.g. 12.6 with stepWidth 5 gives Round(2.52) =
    /// 3, so 15.
    /// </summary>
    private float GetStepped(float val)
    {
        return Mathf.Round(val / stepWidth) * stepWidth;
    }

    private Vector3 SUVec2Vector(SingleUnit.Vector3 v)
    {
        return new Vector3(v.x, v.y, v.z);
    }

    private SingleUnit.Vector3 Vector2SUVec(Vector3 v)
    {
        return new SingleUnit.Vector3(v.x, v.y, v.z);
    }

    // cancel placement of building remove from scene
    public void CancelPlacement()
    {
        if (placementActive)
        {
            // The model under placement is destroyed, whether it came from SpawnBuilding or from
            // MoveBuilding.
            Destroy(current);
            current = null;
            ctrans = null;
            pb = null;
            placementActive = false;
            if (HeatMapParent != null) { HeatMapParent.SetActive(false); }
        }
        // The callback fires with false even when no placement was active.
        if(callback != null)
        {
            callback(false);
        }
    }

    public void RotateBuilding()
    {
        if (placementActive)
        {
            // Turns by a quarter around Y and checks again at once, because the footprint changes
            // with rotation.
            ctrans.Rotate(Vector3.up * 90);
            isValidPosition = pb.CheckPlacementValid(validTerrain, obstacles);
            pb.SetColor(isValidPosition ? okColor : deniedColor);
        }
    }

    /// <summary>
    /// Creates the model of a saved unit at its stored position and rotation, registers it and
    /// connects the given tooltip. It returns false when the prefab is missing or any step throws,
    /// so the caller can put the tooltip back into its pool.
    /// </summary>
    public bool SpawnUnit(SingleUnit su, GameObject tooltip)
    {

        BuildingTooltip but = tooltip.GetComponent<BuildingTooltip>();
        try
        {
            GameObject prefab;
            string folder = string.Empty;
            // HQ units load from a separate resource folder; Resources.Load returns null for a
            // missing path, which is handled below.
            if (su.CommodityID == "hq")
            {
                folder = "UnitsHQ/" + su.Unit.model;
            }
            else
            {
                folder = "Units/" + su.Unit.model;
            }
            prefab = (GameObject)Resources.Load(folder);
            if (prefab == null)
            {
                GlobalTools.LogWarning("failed loading unit prefab " + folder + " for Unit " + su.ToString() + ", skipping");
                return false;
            }
            GameObject cgo = NGUITools.AddChild(placementParent, prefab);
            cgo.name = su.Unit.id;
            cgo.transform.position = SUVec2Vector(su.position);
            // The stored rotation is degrees around the Y axis, as written by FinalizePlacement or
            // obstacle generation.
            cgo.transform.Rotate(Vector3.up * su.rotation);
            PlacedBuilding cpb = cgo.GetComponent<PlacedBuilding>();
            cpb.SetItem(su);
            su.placedModel = cpb;
            placedBuildings.Add(cpb);
            but.Connect(cpb);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Failed placing unit " + su.ToString() + ", model " + su.Unit.model + ":");
            Debug.LogException(ex);
            return false;
        }
        return true;
    }

    public MeshRenderer[] HeatMapRenderer;
    private Texture2D HeatMap;

    public void InitializeScene(Company comp, GOPool tooltips)
    {
        // Runs once per scene; the flag is set only after all units were spawned.
        if (SceneInitDone)
        {
            return;
        }
        placedBuildings = new List<PlacedBuilding>();
        cc = comp;
        ccs = cc.site;
        // Obstacles and the heatmap only apply to companies that are not the MainCompany; units
        // are spawned for both.
        if (!(comp is MainCompany))
        {
            if (varObstacles != null && varObstacles.Length > 0)
            {
                // A null obstacle array means the site was never generated, while an existing
                // array, even an empty one, is rebuilt as saved.
                if (ccs.obstacles == null)
                {
                    GenerateObstacles();
                }
                else
                {
                    InitializeObstacles();
                }
            }
            if (!ccs.efficiencyInitialized)
            {
                GenerateHeatmap();
            }
            // Passing true builds the texture without the five-second display, and the parent is
            // hidden right after.
            UpdateHeatmapTexture(true);
            if(HeatMapParent != null) { HeatMapParent.SetActive(false); }
        }
        List<SingleUnit> lsu = cc.units;
        for (int i = 0; i < lsu.Count; i++)
        {
            // Each unit takes a tooltip from the pool; if spawning fails it is returned right
            // away.
            GameObject tooltip = tooltips.GetSingleElement();
            if (!SpawnUnit(lsu[i], tooltip))
            {
                tooltips.DeactivateSingleElement(tooltip);
            }
        }
        SanitycheckBuildings(lsu, true);
        SceneInitDone = true;
    }

    [ContextMenu("Debug Obstacles")]
    public void DebugObstacles()
    {
        // Only runs when slowStep is set, since each attempt waits that long so the search can be
        // watched.
        if (slowStep > 0)
        {
            StartCoroutine(GenerateObstaclesDebug(3));  // debug -> only 3
        }
    }

    /// <summary>
    /// Same search as GenerateObstacles, but as a coroutine that pauses slowStep after each try,
    /// allows at most one big obstacle and only logs the result; nothing is stored in ccs or
    /// placedBuildings.
    /// </summary>
    public IEnumerator GenerateObstaclesDebug(int count)
    {
        if (varObstacles.Length == 0)
        {   // no obstacles defined in prefab
            Debug.LogError("no Obstacles defined");
            yield break;
        }
        List<CompanySite.Obstacle> ol = new List<CompanySite.Obstacle>(count);
        StringBuilder olog = new StringBuilder();
        Bounds b = obstacleValidArea.bounds;
        Vector3 pos = Vector3.zero;
        Dictionary<string, BoundsStore[]> obstacleBounds = new Dictionary<string, BoundsStore[]>();
        // Up to three models are tried per wanted obstacle, so the result can hold fewer than
        // count.
        int globretries = count * 3;
        bool gotBig = false;

        while (globretries > 0 && ol.Count < count)
        {
            globretries--;
            int retries = 5;
            int celement;
            do
            {   // ensure we only have one big building per game
                celement = GlobalTools.RandGen.Next(0, varObstacles.Length);
            } while (gotBig && varObstacles[celement].isBig);

            current = NGUITools.AddChild(placementParent, varObstacles[celement].prefab);
            current.name = varObstacles[celement].caption + " #" + (ol.Count+1).ToString("D2");
            ctrans = current.transform;
            ctrans.localPosition = Vector3.zero;
            PlacedBuilding pb = current.GetComponent<PlacedBuilding>();
            BoundsStore[] boundsrot;
            // Bounds are measured once per caption with the model at the parent origin and cached
            // for all later tries of that kind.
            if (!obstacleBounds.TryGetValue(varObstacles[celement].caption, out boundsrot))
            {   // we didn't have bounds of this type, precalc of 4 rotations
                boundsrot = new BoundsStore[4];
                BoxCollider[] boxcols = pb.colliderParent.GetComponentsInChildren<BoxCollider>();
                for (int rot = 0; rot < 4; rot++)
                {
                    ctrans.eulerAngles = new Vector3(0, rot * 90, 0);
                    boundsrot[rot].boundsrot = boxcols[0].bounds;
                    for (int i = 1; i < boxcols.Length; i++)
                    {
                        boundsrot[rot].boundsrot.Encapsulate(boxcols[i].bounds);
                    }
                    boundsrot[rot].delta = boundsrot[rot].boundsrot.center - ctrans.position;       // we should be able to calculate position based on rotated center and delta to center later
                }
                obstacleBounds[varObstacles[celement].caption] = boundsrot;
            }
            while (retries > 0)
            {
                retries--;
                pos.x = GetStepped(GlobalTools.RandGen.Next(Mathf.RoundToInt(b.min.x), Mathf.RoundToInt(b.max.x)));
                pos.z = GetStepped(GlobalTools.RandGen.Next(Mathf.RoundToInt(b.min.z), Mathf.RoundToInt(b.max.z)));
                pos.y = GetElevation(pos);
                ctrans.position = pos;
                int rot = GlobalTools.RandGen.Next(4);
                ctrans.eulerAngles = new Vector3(0, rot * 90, 0);
                if (pb.CheckPlacementValidPositionBounds(validTerrain, obstacles,pos, boundsrot[rot]))
                {
                    yield return new WaitForSeconds(slowStep);
                    olog.AppendLine("Trying position " + pos + " successful, rotation " + rot*90);
                    CompanySite.Obstacle o;
                    o = new CompanySite.Obstacle();
                    ctrans.position = pos;
                    ctrans.eulerAngles = new Vector3(0, rot * 90, 0);
                    o.position = Vector2SUVec(pos);
                    o.rotation = rot * 90;
                    o.type = varObstacles[celement].caption;
                    ol.Add(o);
                    // Setting retries to 1 marks success, so the check after the loop keeps the
                    // model; a failed last try leaves 0 and the model is destroyed.
                    retries = 1;
                    if (varObstacles[celement].isBig)
                    {
                        gotBig = true;
                    }
                    break;
                }
                else
                {
                    yield return new WaitForSeconds(slowStep);
                }
            }
            if (retries <= 0)
            {   // building didn't fit, destroy again
                Destroy(current);
            }

        }
        Debug.Log(olog.ToString());
    }

    /// <summary>
    /// Places ccs.ObstacleCount random obstacles inside obstacleValidArea and stores them in
    /// ccs.obstacles. Each round creates one random kind and tries 50 random snapped positions and
    /// rotations against the cached bounds; after at most three rounds per wanted obstacle the list
    /// is saved as is, even if shorter.
    /// </summary>
    public void GenerateObstacles()
    {
        int o = ccs.ObstacleCount;
        if (varObstacles.Length == 0)
        {   // no obstacles defined in prefab
            // An empty array rather than null marks the site as generated, so InitializeScene will
            // not try again.
            ccs.obstacles = new CompanySite.Obstacle[0];
            return;
        }
        StringBuilder olog = new StringBuilder();
        List<CompanySite.Obstacle> ol = new List<CompanySite.Obstacle>(o);
        Bounds b = obstacleValidArea.bounds;
        Vector3 pos = Vector3.zero;
        Dictionary<string, BoundsStore[]> obstacleBounds = new Dictionary<string, BoundsStore[]>();
        // Example: ObstacleCount 10 gives at most 30 rounds of 50 tries each.
        int globretries = o * 3;
        int retries, celement;
        while (globretries > 0 && ol.Count < o)
        {
            globretries--;
            retries = 50;
            celement = GlobalTools.RandGen.Next(0, varObstacles.Length);

            current = NGUITools.AddChild(placementParent, varObstacles[celement].prefab);
            current.name = varObstacles[celement].caption + " #" + (ol.Count + 1).ToString("D2");
            ctrans = current.transform;
            ctrans.localPosition = Vector3.zero;
            PlacedBuilding pb = current.GetComponent<PlacedBuilding>();
            BoundsStore[] boundsrot;
            if (!obstacleBounds.TryGetValue(varObstacles[celement].caption, out boundsrot))
            {   // we didn't have bounds of this type, precalc of 4 rotations
                boundsrot = new BoundsStore[4];
                // The first box collider seeds the bounds, so each obstacle prefab needs at least
                // one BoxCollider under colliderParent.
                BoxCollider[] boxcols = pb.colliderParent.GetComponentsInChildren<BoxCollider>();
                for (int rot = 0; rot < 4; rot++)
                {
                    ctrans.eulerAngles = new Vector3(0, rot * 90, 0);
                    boundsrot[rot].boundsrot = boxcols[0].bounds;
                    for (int i = 1; i < boxcols.Length; i++)
                    {
                        boundsrot[rot].boundsrot.Encapsulate(boxcols[i].bounds);
                    }
                    // Taken while the model sits at the parent origin, so the cached bounds can be
                    // shifted to any tested position.
                    boundsrot[rot].delta = boundsrot[rot].boundsrot.center - ctrans.position;       // we should be able to calculate position based on rotated center and delta to center later
                }
                obstacleBounds[varObstacles[celement].caption] = boundsrot;
            }
            while (retries > 0)
            {
                retries--;
                pos.x = GetStepped(GlobalTools.RandGen.Next(Mathf.RoundToInt(b.min.x), Mathf.RoundToInt(b.max.x)));
                pos.z = GetStepped(GlobalTools.RandGen.Next(Mathf.RoundToInt(b.min.z), Mathf.RoundToInt(b.max.z)));
                pos.y = GetElevation(pos);
                int rot = GlobalTools.RandGen.Next(4);
                // The check uses pos and the cached bounds for the chosen rotation, so the model
                // is only moved once a position passed.
                if (pb.CheckPlacementValidPositionBounds(validTerrain, obstacles, pos, boundsrot[rot]))
                {   // valid placement
                    CompanySite.Obstacle oo = new CompanySite.Obstacle();
                    // A unique ID is assigned now, because removal and the unit's inoperational
                    // state look obstacles up by it.
                    oo.CheckUID();
                    olog.AppendLine("Trying position " + pos + " successful, rotation " + rot * 90 + ", uid "+oo.UniqueID);
                    ctrans.position = pos;
                    ctrans.eulerAngles = new Vector3(0, rot * 90, 0);
                    oo.position = Vector2SUVec(pos);
                    oo.rotation = rot * 90;
                    oo.type = varObstacles[celement].caption;
                    oo.IsBig = varObstacles[celement].isBig;
                    ol.Add(oo);
                    pb.SetItem(oo);
                    placedBuildings.Add(pb);
                    // Marks success for the check after the loop; a round that used up all 50
                    // tries ends at 0 and its model is destroyed.
                    retries = 1;
                    break;
                }
            }
            if (retries <= 0)
            {   // building didn't fit, destroy again
                Destroy(current);
            }
        }
        ccs.obstacles = ol.ToArray();
        Debug.Log(olog.ToString());
    }

    /// <summary>
    /// Generates all available positions Range(extremes of terrain) x 5 => manufacturing efficiency
    /// </summary>
    public void GenerateHeatmap()
    {
        // Example: a 400 by 300 area gives 120000, then 90000, Sqrt 300, 300/10 rounds to 30,
        // times 5 gives maxdist 150 and a distance Range of 100 to 200 with 20.
        Bounds b = obstacleValidArea.bounds;
        // calculate average expected distance from center for the area -> its half of the distance of a triangle with the same area as our rectangle
        float area = b.size.x * b.size.z;   // horizontal area of our valid rectangle
        float tarea = area * 0.75f;         // this is the area of a triangle with the same distance as the length of our rectangle
        float maxdist = Mathf.RoundToInt(Mathf.Sqrt(tarea) / 10) * 5; // Sqrt = distance when halving the area of the triangle, convert to int, nearest 5 steps
        Range distrange = new Range(Mathf.Max(50, maxdist - 50), maxdist + 50, 20); // 50% range from our expected values to the maximum possible
        // The X and Z ranges span the valid area with 5 as their third argument; the last argument
        // is 4.
        ccs.InitializeEfficiency(new Range(b.min.x, b.max.x, 5), new Range(b.min.z, b.max.z, 5), distrange, 4);
    }

    public void UpdateHeatmapTexture(bool isinitial = false)
    {
        // Scenes without heatmap renderers, or calls made before a site is known, do nothing.
        if (HeatMapRenderer == null || HeatMapRenderer.Length == 0 || ccs == null)
        {   // nothing to do
            return;
        }
        Bounds b = obstacleValidArea.bounds;
        int res = 1024;
        // The previous texture is destroyed before a new one replaces it.
        if (HeatMap != null)
            Destroy(HeatMap);
        HeatMap = new Texture2D(res, res, TextureFormat.ARGB32, false);
        float xp, zp, val;
        Color32 px;
        for (int z = 0; z < res; z++)
        {
            // Each pixel samples one point of the valid area, e.g. size.z 400 gives 400/1024 =
            // 0.39 units per row.
            zp = b.min.z + (b.size.z / res) * z;
            for (int x = 0; x < res; x++)
            {
                xp = b.min.x + (b.size.x / res) * x;
                val = ccs.GetKnownEfficiencyAtPosition(xp, zp);
                // -1 marks an unknown efficiency and is drawn dark red with zero alpha.
                if (val == -1)
                {
                    px = new Color32(100, 0, 0, 0);
                } else
                {
                    // Lerp clamps its factor to 0..1, so every value up to 0.5 is pure red, 0.75
                    // is halfway and 1 is pure green.
                    px = Color32.Lerp(Color.red, Color.green, val*2-1);
                }
                HeatMap.SetPixel(x,z,px);
            }
        }
        HeatMap.Apply();
        foreach (MeshRenderer r in HeatMapRenderer)
        {
            r.materials[0].mainTexture = HeatMap;
        }
        // Only later updates pop up the heatmap; the initial build stays hidden.
        if (!isinitial)
        {
            StartCoroutine(ShowHeatmap());
        }
    }

    private IEnumerator ShowHeatmap()
    {
        if (HeatMapParent != null)
        {
            HeatMapParent.SetActive(true);
        }
        yield return new WaitForSeconds(5);
        // After five seconds the heatmap hides, unless a placement has started meanwhile and still
        // needs it.
        if (!placementActive && HeatMapParent != null)
        {
            HeatMapParent.SetActive(false);
        }
    }

    [ContextMenu("Debug Heatmap")]
    public void DebugHeatmap()
    {
        if (ccs == null)
        {
            // A blank site lets the context menu run before InitializeScene has set ccs.
            ccs = new CompanySite();
        }
        GenerateHeatmap();
        UpdateHeatmapTexture();
    }

    private float GetElevation(Vector3 myhitpoint, bool logTerrainPoint = false)
    {
        // World X and Z become terrain-local and are then divided by the terrain size, giving the
        // 0..1 coordinates GetInterpolatedHeight expects, e.g. terrain at (100,0,200), size 1000
        // and point (600,450) give 0.5 and 0.25.
        Vector3 localpoint = new Vector3(myhitpoint.x - terrainPos.x, 0, myhitpoint.z - terrainPos.z);
        float atHeight = terrain.GetInterpolatedHeight(localpoint.x / terrain.size.x, localpoint.z / terrain.size.z);
        return atHeight;
    }

    /// <summary>
    /// Checks whether a placed building stands at a valid position and stores that position if so
    /// </summary>
    public bool AutoPlaceBuilding(SingleUnit su, int retries, StringBuilder log = null, bool breakOnFailure = false)
    {
        bool haveError = true;
        // Works on the model already spawned for su; the caller checks that placedModel is a
        // PlacedBuilding.
        PlacedBuilding pb = su.placedModel as PlacedBuilding;
        current = pb.gameObject;
        ctrans = current.transform;
        Vector3 origpos = ctrans.position;
        if (pb.CheckPlacementValid(validTerrain, obstacles))  // position should be correct
        {
            // A valid position is stored as final through UpdatePosition with true; an invalid one
            // is only logged, the model stays where it is and false is returned.
            pb.UpdatePosition(origpos, ccs, true);
            if (log != null)
            {
                log.AppendLine("Building " + pb.name + " is already valid");
            }
            return true;
        }
        if (log != null)
        {
            log.AppendLine("Building " + pb.name + " is NOT valid!");
        }
        return !haveError;
    }

    public void SanitycheckBuildings(List<SingleUnit> buildings, bool breakOnFailure = false)
    {
        int retries = 100;
        bool gotErrors = false;
        // One log collects all buildings and is written once at warning level when any check
        // failed.
        StringBuilder log = new StringBuilder();

        foreach (SingleUnit su in buildings)
        {
            if (su.placedModel != null && su.placedModel is PlacedBuilding)
            {
                // AutoPlaceBuilding runs for every building, also after an error.
                gotErrors = (!AutoPlaceBuilding(su, retries, log, breakOnFailure)) || gotErrors;
            }
            else
            {
                log.AppendLine("PlacedModel is null");
            }
        }
        // Listeners are told once after all checks, not per building.
        cc.RaiseDataUpdate();
        if (gotErrors)
        {
            Debug.LogWarning(log);
        } else
        {
            Debug.Log(log);
        }
    }

    /// <summary>
    /// Checks the placed obstacles and intializes UniqueIDs if needed.
    /// </summary>
    public void InitializeObstacles()
    {
        // InitializeScene calls this before setting SceneInitDone, so the guard only stops later
        // calls.
        if (SceneInitDone)
        {
            return;
        }
        Dictionary<string, BldObstacle> bldDict = new Dictionary<string, BldObstacle>();
        // Keyed by caption; with duplicate captions the last entry wins.
        foreach (BldObstacle b in varObstacles)
        {
            bldDict[b.caption] = b;
        }
        for (int i = 0; i < ccs.obstacles.Length; i++)
        {
            CompanySite.Obstacle o = ccs.obstacles[i];
            BldObstacle bld;
            try
            {
                // Saved obstacles whose type no longer exists in varObstacles are skipped without
                // a message.
                if (bldDict.TryGetValue(o.type, out bld))
                {
                    // build the obstacle
                    GameObject cgo = NGUITools.AddChild(placementParent, bld.prefab);
                    cgo.name = o.type + " #" + (i + 1).ToString("D2");
                    cgo.transform.position = SUVec2Vector(o.position);
                    cgo.transform.Rotate(Vector3.up * o.rotation);
                    PlacedBuilding cpb = cgo.GetComponent<PlacedBuilding>();
                    // Written through the array index rather than the local o so the change
                    // reaches the stored entry whether Obstacle is a class or a struct.
                    ccs.obstacles[i].IsBig = bld.isBig;
                    ccs.obstacles[i].CheckUID();
                    if (cpb != null)
                    {
                        cpb.SetItem(ccs.obstacles[i]);
                        placedBuildings.Add(cpb);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Failed placing obstacle type " + o.type + ":");
                Debug.LogException(ex);
            }
        }
    }

    void OnGUI()
    {
        if (debugSpawn)
        {
            GUILayout.Label(msg);
        }
    }

    void Update()
    {
        if (!placementActive)
        {
            // Debug spawning on left click only works when no placement is running.
            if (debugSpawn && Input.GetMouseButtonDown(0))
            {
                Debug.Log("Layermask " + validTerrain.value);
                SpawnBuilding();
            }
            if (Input.GetMouseButtonDown(1))
            {
                RaycastHit hit;
                // Raycast from the camera center
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                // The complement of validTerrain makes this ray, with a 30-unit range, hit
                // anything except terrain layers; it only logs elevation and efficiency.
                if (Physics.Raycast(ray, out hit, 30.0f, ~validTerrain))
                {
                    hitPoint = hit.point;
                    hitPoint.x = this.GetStepped(hitPoint.x);
                    hitPoint.z = this.GetStepped(hitPoint.z);
                    hitPoint.y = GetElevation(hitPoint);
                    Debug.Log("Elevation at " + hitPoint.x + "/" + hitPoint.z + " is " + hitPoint.y + "\nEfficiency is " + ccs.GetEfficiencyAtPosition(hitPoint.x, hitPoint.z));
                }
            }
        }
        else
        if (WindowMCP.inst != null && WindowMCP.ScreenLocked)
        { // mouse blocked for dialogs
            return;

        }
        else
        {
            RaycastHit hit;
            // Raycast from the camera center
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            // During placement the ray only hits terrain layers, so the model under the mouse
            // cannot block it.
            if (Physics.Raycast(ray, out hit, 3000, validTerrain))
            {
                hitPoint = hit.point;
                if (debugSpawn)
                {
                    msg = "Got a Hit at " + hitPoint + ", object " + hit.collider.name;
                }
                hitPoint.x = this.GetStepped(hitPoint.x);
                hitPoint.z = this.GetStepped(hitPoint.z);
                hitPoint.y = GetElevation(hitPoint);
                // Revalidation and the non-final position update only run when the snapped cell
                // changes, not every frame.
                if (hitPoint != ctrans.position)
                {
                    ctrans.position = hitPoint;
                    isValidPosition = pb.CheckPlacementValid(validTerrain, obstacles);
                    pb.SetColor(isValidPosition ? okColor : deniedColor);
                    pb.UpdatePosition(ctrans.position, ccs, false);
                }
            }
        }
    }

    /// <summary>
    /// Handles a click on an obstacle using dialogs and action queued as removal of buildings
    /// </summary>
    /// <param name="pb"></param>
    void HandleObstacleClick(PlacedBuilding pb)
    {
        SingleUnit removal;
        // The removal unit's kind, and with it price and time, depends on the obstacle's size.
        if (pb.obstacle.IsBig)
        {
            removal = SingleUnit.Factory(BaseGameData.inst.baseunit["removeobstacle_big"]);
        }
        else
        {
            removal = SingleUnit.Factory(BaseGameData.inst.baseunit["removeobstacle_small"]);
        }
        float price = removal.EffectivePrice(cc);
        float availableMoney = (float)GameControl.inst.game.HQ.AccountBalance;
        // The purchase is refused when it would bring the HQ balance to or below the shutdown
        // limit, e.g. balance 10000, price 8000, limit 2000 gives 2000, which is refused.
        if (availableMoney - price <= GameScenario.active.AccountBankShutdown)
        {
            Dialog.ShowSpecial("message_buycanceled_hl",
                               Loca.Get("message_buycanceled_amount",
                                        GlobalTools.nf(GameScenario.active.AccountBankShutdown, "N0"),
                                        GlobalTools.nf(price, "N0")),
                               "dialogue_bank",new[] { "caption_okay" }, null
                              );
            return;
        }
        string msg = Loca.Get("confirm_removeobstacle",
                              Loca.GetTimespan(removal.EffectiveDeliveryTime(cc), true, true),
                              GlobalTools.nf(price, "N0"));
        if (availableMoney - price <= GameScenario.active.AccountBankWarning)
        {   // add an warning
            msg += "\n" + Loca.Get("message_warnlimit", GlobalTools.nf(GameScenario.active.AccountBankWarning, "N0"));
        }
        // An obstacle is already being removed when a non-operational unit carries its UniqueID as
        // state name.
        foreach (SingleUnit su in cc.units)
        {
            if (!su.IsOperational && su.InoperationalState.Name == pb.obstacle.UniqueID)
            {
                Dialog.Show(Loca.Get("msg_removalinprogress"), null);
                return;
            }
        }

        Dialog.ShowConfirm(msg, delegate (int res)
        {
            if (res == 1)
            {
                // The unit returned for the removal is placed where the obstacle stood and gets a
                // tooltip from the scene pool.
                SingleUnit removed = cc.RemoveObstacle(pb.obstacle.UniqueID, removal);
                GameObject tooltip = SceneManager._i.buildingTooltipPool.GetSingleElement();
                removed.position = pb.obstacle.position;
                removed.rotation = pb.obstacle.rotation;
                if (!SpawnUnit(removed, tooltip))
                {
                    SceneManager._i.buildingTooltipPool.DeactivateSingleElement(tooltip);
                }

            }
        });
    }

    public void BuildingClicked(PlacedBuilding pb)
    {
        // Checks run in order: locked screen, console move, unit view, obstacle removal, and
        // otherwise only a log.
        if (WindowMCP.ScreenLocked)
        { // mouse blocked, theater perhaps
            return;
        }
        if (CraftyConsole.Active)
        {   // move this building
            MoveBuilding(pb.gameObject);
        }
        else if (pb.unit != null)
        {
            UnitScreen.DirectUnitView = true;
            // A unit that is still under removal shows a message instead of its unit view.
            if (!pb.unit.IsOperational && pb.unit.InoperationalState.Action == "removal")
            {
                Dialog.Show(Loca.Get("msg_removalinprogress"), null);
            }
            else
            {
                WindowMCP.inst.unitview.ShowExistingUnit(pb.unit);
            }
        }
        else if (pb.IsObstacle)
        {
            HandleObstacleClick(pb);
        }
        else
        {
            UnityEngine.Debug.Log("Building without unit clicked: " + MCP.GetPath(pb.transform));
        }
    }

    // placement is valid, save to list
    public bool FinalizePlacement()
    {
        // An invalid position leaves placement running, so the player can move on and try again.
        if (isValidPosition)
        {
            pb.RestoreMaterials();
            if (pb.unit != null)
            {
                // Rounded to whole degrees, e.g. three quarter turns store 270.
                pb.unit.rotation = Mathf.RoundToInt(ctrans.rotation.eulerAngles.y);
                Debug.Log("Storing Rotation of " + pb.unit.rotation);
            }
            else
            {
                // A model without a unit is handled as an obstacle here.
                pb.obstacle.rotation = Mathf.RoundToInt(ctrans.rotation.eulerAngles.y);
            }
            Vector3 exactPos = ctrans.position;
            pb.UpdatePosition(exactPos, ccs, true);
            // A moved building is listed already.
            if (!placedBuildings.Contains(pb))
                placedBuildings.Add(pb);
            // State is cleared before the callback, so the callback can start a new placement
            // without being ignored by the placementActive guard.
            placementActive = false;
            if (HeatMapParent != null) { HeatMapParent.SetActive(false); }
            current = null;
            ctrans = null;
            pb = null;
            if (callback != null)
            {
                callback(true);
            }
            if (cc != null)
            {
                cc.RaiseDataUpdate();
            }
        }
        return isValidPosition;
    }

    public void RemoveObstacle(string uniqueid)
    {
        // Only the first obstacle with this ID is destroyed and removed from the list; finding
        // none is logged as a warning.
        for (int i = 0; i < placedBuildings.Count; i++)
        {
            if (placedBuildings[i].IsObstacle && placedBuildings[i].obstacle.UniqueID == uniqueid)
            {
                Destroy(placedBuildings[i].gameObject);
                placedBuildings.RemoveAt(i);
                return;
            }
        }
        Debug.LogWarning("Didn't find Obstacle to remove with uniqueid " + uniqueid);
    }

    /// <summary>
    /// Updates the heatmap settings based on the Persistent Data
    /// Called by the game settings window when applying settings
    /// </summary>
    public void UpdateHeatmapSettings()
    {
        if (HeatMapRenderer == null || HeatMapRenderer.Length == 0)
        {
            return;
        }
        foreach (MeshRenderer r in HeatMapRenderer)
        {
            // Renderers on the "mapsystem" layer follow the minimap setting and all others follow
            // the main map setting.
            if (LayerMask.LayerToName(r.gameObject.layer) == "mapsystem")
            {
                r.gameObject.SetActive(PersistentDataController.general.ShowMinimap);
            } else
            {
                r.gameObject.SetActive(PersistentDataController.general.ShowMainmap);
            }
        }
    }
}
