/*
 * Runs the world map overlay: region buttons open region windows, and the panzoom transform zooms
 * and pans while its corners stay within screen limits. Show and Hide swap the overlay with the
 * main menus. While the map is visible, Update eases current.z toward target.z and works off
 * target's x and y, a pending pan in screen pixels, through MovePosition.
 */
using UnityEngine;
using IndustryModel.Data;
public class WorldMapControl : MonoBehaviour
{
  public WorldMapButton[] mapButton;
  public GameObject worldMap;
  public float minzoom = 1;
  public float maxzoom = 4;
  public Transform panzoom;
  public float scrollFactor = 3;
  public float zoomSpeedFactor = 5;
  public float moveSpeedFactor = 15;
  public IngameMainMenuController[] mainMenu;
  Vector3 current = new Vector3(0,0,1);
  Vector3 target = new Vector3(0,0,1);
  public Transform topleft;
  public Transform bottomright;
  public Camera uicam;
  /// <summary>
  /// Pixels kept clear at the top, and the highest screen y the bottom-right corner may reach.
  /// </summary>
  int toplimit = 30;
  int bottomlimit = 160;
  void Start()
  {
    foreach (WorldMapButton btn in mapButton)
      EventDelegate.Set(btn.onClick, HandleMapClick);
  }
  public void Init(UIButton toggleButton)
  {
    EventDelegate.Add(toggleButton.onClick, ToggleWorldMap);
    if (worldMap != null)
      worldMap.SetActive(false);
  }
  void HandleMapClick()
  {
    // The clicked button's name serves as the region id.
    WindowMCP.inst.ShowWindowData("region", WorldMapButton.current.name);
  }
  public void ActivateMapButtons(bool doactivate)
  {
    foreach (WorldMapButton btn in mapButton)
      btn.bt.gameObject.SetActive(doactivate);
  }
  
  void SetMMEnabled(bool doit)
  {
    foreach (IngameMainMenuController imm in mainMenu)
      imm.SetEnabled(doit);
  }
  public void ToggleWorldMap()
  {
    if (worldMap == null)
      return;
    
    if (!worldMap.activeSelf)
      Show();
    else
      Hide();
  }
  public void UpdateMapAccess()
  {
    Game g = IndustryModel.GameControl.inst.game;
    foreach (WorldMapButton btn in mapButton)
    {
      btn.SetAccessLevel(g.HQ);
    }
  }
  public void UpdateMapInfo()
  {
    Game g = IndustryModel.GameControl.inst.game;
    foreach (WorldMapButton btn in mapButton)
    {
      if (btn.ownedFields.NeedRegion)
        btn.ownedFields.SetRegion(btn.name);
      btn.ownedFields.UpdateInfo(g);
    }
  }
  public void Show()
  {
    if (worldMap == null)
      return;
    
    UpdateMapAccess();
    UpdateMapInfo();

    SetMMEnabled(false);
    worldMap.SetActive(true);

    //Select initial field
    string s = "af_north";
    // Any exception while reading the current company's region keeps the default name.
    try
    {
      if (!(IndustryModel.GameControl.inst.game.CurrentCompany is MainCompany))
        s = (IndustryModel.GameControl.inst.game.CurrentCompany.site as Site).Region;
    }
    catch
    {

    }

    foreach (WorldMapButton btn in mapButton)
    {
      UIKeyNavigation kn = btn.GetComponentInChildren<UIKeyNavigation>();
      if (kn != null)
      {
        kn.startsSelected = btn.name == s;

      }
    }
    if (IndustryModel.GameControl.inst.game.CurrentCompany != null)
      WindowMCP.inst.ShowBottomLeft("map");
    else
      WindowMCP.inst.ShowBottomLeft("mapstart");
    TutorialControl.Event("winopen_worldmap");
  }
  void Update()
  {
    if (!IsVisible)
      return;
    // Controller mode hides and locks the cursor and turns off mouse input on UI cameras; mouse
    // mode undoes this.
    Cursor.visible = !InputControl.ControllerActive;
    Vector3 scroll = Vector3.zero;
    if (!InputControl.ControllerActive)
    {
      scroll = Input.mouseScrollDelta;
      Cursor.lockState = CursorLockMode.None;
      foreach (UICamera uic in UICamera.list)
      uic.useMouse = true;
    }
    else
    {
      Cursor.lockState = CursorLockMode.Locked;
      scroll.y = cInput.GetAxis("ControllerZoomCamera");
      foreach (UICamera uic in UICamera.list)
        uic.useMouse = false;
    }
    if (scroll.y != 0)
    {
      float oldzoom = target.z;
      target.z = Mathf.Clamp((target.z + scroll.y / scrollFactor), minzoom, maxzoom);
      if (oldzoom != target.z && !InputControl.ControllerActive)
        MoveToMousepos(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
    }
    if (target.z != current.z)
    {
      float oldCZ = current.z;
      // Eases toward the target each frame and snaps within 0.005 so that the easing ends.
      current.z = Mathf.Lerp(current.z, target.z, Time.deltaTime * zoomSpeedFactor);
      if (Mathf.Abs(current.z - target.z) < 0.005f)
        current.z = target.z;
      panzoom.localScale = Vector3.one * current.z;
      //add same effect to last move
      float addFactor = current.z / oldCZ;
      // add move distance accordingly
      target.x *= addFactor;
      target.y *= addFactor;
      // Zooming moves the corners, so edges are pushed back within limits; the pan scaling above
      // turns a pending 100 pixels into 110 when zoom goes from 2 to 2.2.
      FixConfinedPosition();
        
      
    }
    if (InputControl.ControllerActive)
    {
      // Stick input pans up to 20 pixels per frame, inverted.
      MovePosition(new Vector3(cInput.GetAxis("ControllerCamEastWest") * -20, cInput.GetAxis("ControllerCamNorthSouth") * -20));
      FixConfinedPosition();
    }
    if (target.x != 0 || target.y != 0)
    {
      // Each frame applies a deltaTime * moveSpeedFactor share of the pending pan and subtracts
      // only what MovePosition allowed. With 100 pending, deltaTime 0.02 and factor 15, 30 pixels
      // move and 70 remain.
      Vector3 old = new Vector3(target.x, target.y, 0);
      Vector3 moveto = Vector2.Lerp(old, Vector2.zero, Time.deltaTime * moveSpeedFactor);
      Vector3 moved =  MovePosition(old - moveto);
      target -= moved;
    }
    CraftyConsole.inst.stateLabel.text = target.ToString();
  }
  /// <summary>
  /// Computes one correction from both corners, with screen y growing upward: bottom-right stays
  /// right of the screen width and below bottomlimit, and top-left stays left of x 0 and above
  /// pixelHeight - toplimit. At height 1080 and toplimit 30, a top-left y of 1000 moves the map 50
  /// up.
  /// </summary>
  void FixConfinedPosition()
  {
    Vector3 p = uicam.WorldToScreenPoint(bottomright.position);
    Vector3 change = Vector3.zero;
    if (p.x < uicam.pixelWidth)
    {
      change.x += uicam.pixelWidth - p.x;
    }
    if (p.y > bottomlimit)
    {
      change.y -= p.y - bottomlimit;
    }
    p = uicam.WorldToScreenPoint(topleft.position);
    if (p.x > 0)
    {
      change.x -= p.x;
    }
    if (p.y < (uicam.pixelHeight - toplimit))
    {
      change.y -= p.y - uicam.pixelHeight + toplimit;
    }
    if (change != Vector3.zero)
      panzoom.localPosition += change;
  }
  public bool IsVisible
  {
    get{return worldMap.activeSelf;}
  }
  /// <summary>
  /// Restores the main menus, mouse input and cursor that Show and controller mode changed.
  /// </summary>
  public void Hide()
  {
    if (worldMap == null)
      return;
    
    SetMMEnabled(true);
    worldMap.SetActive(false);
    foreach (UICamera uic in UICamera.list)
      uic.useMouse = true;
    Cursor.lockState = CursorLockMode.None;

  }
  public void OnDrag(Vector2 delta)
  {
    MovePosition(new Vector3(delta.x, delta.y));
  }
  /// <summary>
  /// Clips each axis so that no corner crosses its limit, and returns the move applied. Rightward
  /// or downward moves are checked against top-left; with top-left at x -10, a move of 25 is cut to
  /// 10.
  /// </summary>
  Vector3 MovePosition(Vector3 move)
  {

    if (move.x > 0 || move.y < 0)
    {
      //topleft
      Vector3 p = uicam.WorldToScreenPoint(topleft.position);
      if (p.x + move.x > 0)
      move.x = -p.x ;
      if (p.y + move.y < uicam.pixelHeight - toplimit)
        move.y = uicam.pixelHeight - toplimit - p.y ;
    }
    if (move.x < 0 || move.y > 0)
    {
      //bottomright
      Vector3 p = uicam.WorldToScreenPoint(bottomright.position);
      if (p.x + move.x < uicam.pixelWidth)
        move.x = uicam.pixelWidth - p.x;
      if (p.y + move.y > bottomlimit)
        move.y = bottomlimit - p.y;
    }
    
    panzoom.localPosition += move;
    return move;
  }
  /// <summary>
  /// Sets the pending pan to the offset from the mouse to the screen centre; on 1920 by 1080, a
  /// mouse at (1200, 300) gives (-240, 240).
  /// </summary>
  public void MoveToMousepos(Vector2 pos)
  {
    Vector2 middle = new Vector2(uicam.pixelWidth / 2f, uicam.pixelHeight / 2f);
    target.x = middle.x - pos.x;
    target.y = middle.y - pos.y;
  }
}
