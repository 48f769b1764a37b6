/*
 * Drives the settings window: switch changes are applied to the engine and audio straight away
 * while it is open, and are then either written to PersistentDataController on OK or rolled back
 * from the stored values on Cancel, close or the CloseWindow key. Show fills every switch from
 * stored or live state with the initializing flag set, so the onChange handlers registered in
 * Start ignore those assignments. SaveSettings reads the applied quality back from QualitySettings
 * and Application rather than from the switches. The key-binding rows and their controller
 * navigation chain are built once, on the first Show, by InitKeys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Handles the settings window.
/// </summary>
public class SettingsWindow: BaseWindow {

    // constants
    public static int[] aalevels = {0,2,4,8};
    
    // sound
    public static string uiBusname = "User Interface";
    /// <summary>
    /// Binding names passed as the third argument of KeyEntry.SetKey when their rows are built in
    /// InitKeys.
    /// </summary>
    private string[] skipKeys = {"toggleConsole","toggleVMode","toggleFreecam"};
    
    // members

    public UIButton btOk;
    public UIButton btCancel;
    
    public UIMultiSwitch msVolOverall;
    public UIMultiSwitch msVolMusic;
    public UIMultiSwitch msVolSound;
    
    public UIMultiSwitch msVidResolution;
    public UIMultiSwitch msVidFullscreen;
    public UIMultiSwitch msVidQuality;
    public UIMultiSwitch msVidAA;
    public UIMultiSwitch msVidFramelimit;
    public UIMultiSwitch msVidVSync;
    public UIMultiSwitch msVidDoF;
    public UIMultiSwitch msVidAutoqual;
    
    public UIMultiSwitch msGenApStorage;
    public UIMultiSwitch msGenApBreakdown;
    public UIMultiSwitch msGenApBank;
    public UIMultiSwitch msGenNormalspeed;
    public UIMultiSwitch msGenFastspeed;
    public UIMultiSwitch msGenHeatmap;
    public UIMultiSwitch msLanguage;
    
    public UILabel lblVersion;
    
    public KeyEntry KeyPrefab;
    public UIGrid keyParent;
    public UIScrollView keyScrollview;
    
    public UIButton btResetKeys;
    
    UICenterOn keyCenterOn;
    List<string> strLanguage;
    /// <summary>
    /// Frame limits picked by index by the frame-limit switch, the same way aalevels is used.
    /// </summary>
    private int[] framelimits = {0, 30, 60};
    
    /// <summary>
    /// True while Show is filling the switches; every change handler returns at once while it is
    /// set, so filling the UI does not re-apply settings.
    /// </summary>
    private bool initializing;
    
    private Resolution[] reslist;
    
    // Use this for initialization
    protected override void Start () {
        base.Start();
        
        EventDelegate.Add(msVolOverall.onChange, ChangeVolume);
        EventDelegate.Add(msVolMusic.onChange, ChangeVolume);
        EventDelegate.Add(msVolSound.onChange, ChangeVolume);
        EventDelegate.Add(msLanguage.onChange, ChangeLanguage);
        EventDelegate.Add(msVidResolution.onChange, ChangeResolution);
        EventDelegate.Add(msVidFullscreen.onChange, ChangeFullscreen);
        EventDelegate.Add(msVidQuality.onChange, ChangeQuality);
        EventDelegate.Add(msVidAA.onChange, ChangeQuality);
        EventDelegate.Add(msVidFramelimit.onChange, ChangeQuality);
        EventDelegate.Add(msVidVSync.onChange, ChangeQuality);
        EventDelegate.Add(msVidDoF.onChange, ChangeQuality);
        EventDelegate.Add(btResetKeys.onClick, HandleResetKeys);
        
        EventDelegate.Add(btOk.onClick, SaveAndClose);
        EventDelegate.Add(btCancel.onClick, RestoreAndClose);
        
        // live stuff
        strLanguage = new List<string>();
        // Each available language gets the same localisation key as its menu entry, while
        // strLanguage keeps the language codes at matching indices, so switch value n maps to
        // strLanguage[n].
        var menu = new List<string>();
        foreach(string l in LocaControl.langAvail) {
            strLanguage.Add(l);
            menu.Add("settings_mylang");
        }
        msLanguage.elements = menu.ToArray();
    }
    
    /// <summary>
    /// Handles the on reset keys.
    /// </summary>
    private void HandleResetKeys() {
        // Clears the stored bindings and saves PlayerPrefs before loading the defaults, then
        // refreshes the button labels of the rows that InitKeys put in kelist.
        cInput.Clear();
        PlayerPrefs.Save();
        cInput.ResetInputs();
        foreach(KeyEntry k in kelist) {
            k.UpdateBtTexts();
        }
    }
    
    /// <summary>
    /// Changes the fullscreen state.
    /// </summary>
    private void ChangeFullscreen() {
        if(initializing)
            return;
        
        // Switch value 1 means fullscreen; any other value means windowed.
        Screen.fullScreen = (msVidFullscreen.Value == 1);
    }
    
    /// <summary>
    /// Handle the close button click.
    /// </summary>
    public override void OnBtClose() {
        base.OnBtClose();
        // Closing through the window's close button throws away unsaved changes, just as Cancel
        // does.
        RestoreAndClose();
    }
    
    /// <summary>
    /// Handles changing general quality settings.
    /// </summary>
    private void ChangeQuality() {
        if(initializing)
            return;
        
        // Each change to quality, AA, frame limit, VSync or DoF re-applies all five together. With
        // AA at 3 and frame limit at 2, that is 8 samples and 60 fps.
        int aa = aalevels[msVidAA.Value];
        int fl = framelimits[msVidFramelimit.Value];
        PersistentDataController.ApplyQualityLevel(msVidQuality.Value, fl, aa, msVidVSync.Value, msVidDoF.Value);
    }
    
    /// <summary>
    /// Save settings and close
    /// </summary>
    private void SaveAndClose() {
        // SaveSettings runs before Hide so that it still reads the live switch values and engine
        // state.
        SaveSettings();
        Hide();
    }
    /// <summary>
    /// Restores the settings after a cancelled settings window.
    /// </summary>
    private void RestoreAndClose() {
        // volume
        RestoreVolume();
        // video
        RestoreVideo();
        // animation
        RestoreMenuAnim();
        // language
        LocaControl.Language = clang;
        
        // The volume, video, menu animation and language are restored from the values in
        // PersistentDataController, and from the language that was captured in Show. This undoes
        // anything the live handlers applied.
        Hide();
    }
    
    /// <summary>
    /// Handles the change volume.
    /// </summary>
    private void ChangeVolume() {
        if(initializing)
            return;
        
        // set UI sound
        MasterAudio.SetBusVolumeByName(uiBusname, msVolSound.Value/10.0f);
        
        MasterAudio.MasterVolumeLevel = msVolOverall.Value/10.0f;
        // Need to set for each playlist as well, apparently...
        MasterAudio.PlaylistMasterVolume = (msVolMusic.Value/10.0f)*MasterAudio.MasterVolumeLevel;
    }

    /// <summary>
    /// Restores menu animation speed.
    /// </summary>
    public static void RestoreMenuAnim() {
        // Uses the saved menu animation setting, because this window has no live control for it.
        SetMenuAnimation(PersistentDataController.general.menuAnim);
    }
    
    /// <summary>
    /// Restores the sound volume.
    /// </summary>
    public static void RestoreVolume() {
        // set UI sound
        MasterAudio.SetBusVolumeByName(uiBusname, PersistentDataController.soundset.ui);
        
        // The stored values are already on the 0–1 scale, since SaveSettings divides by 10; music
        // is again multiplied by master.
        MasterAudio.MasterVolumeLevel = PersistentDataController.soundset.master;
        // Need to set for each playlist as well, apparently...
        MasterAudio.PlaylistMasterVolume = PersistentDataController.soundset.music * MasterAudio.MasterVolumeLevel;
    }
    /// <summary>
    /// Restores video settings
    /// </summary>
    public static void RestoreVideo(bool includeResolution=false) {
        var v = PersistentDataController.video;
        // By default only the fullscreen flag is restored, which leaves the resolution as it is;
        // passing true also re-applies the saved width and height.
        if(includeResolution) {
            Screen.SetResolution(v.width, v.height, v.fullscreen);
        } else {
            Screen.fullScreen = v.fullscreen;
        }
        // Re-applies the saved quality level, passing -1 for the frame-limit, AA, VSync and DoF
        // arguments.
        PersistentDataController.ApplyQualityLevel(v.quality, -1, -1, -1, -1);
    }
    
    private void ChangeLanguage() {
        if(initializing)
            return;
        // Works because strLanguage and the language switch entries share indices, as set up in
        // Start.
        LocaControl.Language = strLanguage[msLanguage.Value];
    }
    
    private static void SetMenuAnimation(int val) {
        float menuanim = 0.0f;
        // Maps the stored setting to an animation time: 0 gives 0, 1 gives 0.5, and 2 or any other
        // value gives 1.0.
        switch(val) {
            case 0:
                menuanim = 0;
                break;
            case 1:
                menuanim = 0.5f;
                break;
            case 2:
            default:
                menuanim = 1.0f;
                break;
        }
        
        // The time is applied only when an IngameMMGlobalControl instance exists; otherwise
        // nothing changes.
        if(IngameMMGlobalControl.inst != null) {
            IngameMMGlobalControl.inst.SetAnimationTime(menuanim);
        }
    }
    
    private string clang;   // current/chosen language
    private void ChangeMenuAnim() {
    }

    /// <summary>
    /// Applies a resolution change.
    /// </summary>
    private void ApplyResolution(Resolution r) {
        // Keeps the current fullscreen state and changes only the size.
        Screen.SetResolution(r.width, r.height, Screen.fullScreen);
    }
    
    /// <summary>
    /// Changes the resolution.
    /// </summary>
    private void ChangeResolution() {
        if(initializing)
            return;
        
        // get resolution
        Resolution r = reslist[msVidResolution.Value];
        ApplyResolution(r);
    }
    
    /// <summary>
    /// Saves the new settings.
    /// </summary>
    private void SaveSettings() {
        // graphics
        PersistentDataController.video.fullscreen = Screen.fullScreen;
        // Quality, AA, frame rate and VSync are read back from the engine, because ChangeQuality
        // has already applied them; DoF and auto-quality come from the switches.
        PersistentDataController.video.quality = QualitySettings.GetQualityLevel();
        PersistentDataController.video.antialias = QualitySettings.antiAliasing;
        PersistentDataController.video.targetframerate = Application.targetFrameRate;
        PersistentDataController.video.dof = msVidDoF.Value;
        PersistentDataController.video.vsync = QualitySettings.vSyncCount;
        PersistentDataController.video.autoquality = msVidAutoqual.Value;
        // When InitResolution found no usable resolution, reslist is empty and the stored width
        // and height stay unchanged.
        if(reslist.Length>0) {
            Resolution r = reslist[msVidResolution.Value];
            PersistentDataController.video.width = r.width;
            PersistentDataController.video.height = r.height;
            ApplyResolution(r);
        }
        
        // general
        PersistentDataController.general.normalSpeed = msGenNormalspeed.Value;
        PersistentDataController.general.fastSpeed = msGenFastspeed.Value;
        
        PersistentDataController.general.heatmap = msGenHeatmap.Value;
        if(TimeController.inst != null) {
            TimeController.inst.ApplySpeedSettings(PersistentDataController.general.normalSpeed, PersistentDataController.general.fastSpeed);
        }
        
        // sound
        PersistentDataController.soundset.ui = msVolSound.Value/10.0f;
        PersistentDataController.soundset.master = msVolOverall.Value/10.0f;
        PersistentDataController.soundset.music = msVolMusic.Value/10.0f;
        
        // autopilot
        PersistentDataController.general.apStorage = (msGenApStorage.Value==1);
        PersistentDataController.general.apBreakdownAcc = (msGenApBreakdown.Value==1);
        PersistentDataController.general.apBank = (msGenApBank.Value==1);

        // save
        PersistentDataController.Save();
        
        // to be safe
        SceneManager.UpdateHeatmapSettings();
    }
    
    /// <summary>
    /// Initialize available resolutions.
    /// </summary>
    private void InitResolution() {
        Resolution[] r = Screen.resolutions;
        // With no resolutions reported, the switch shows a single placeholder entry and reslist
        // keeps the value returned by the engine.
        if(r==null || r.Length==0) {
            msVidResolution.elements = new string[] {"---"};
            msVidResolution.Value = 0;
            reslist = r;
            return;
        }
        // save res
        int current = -1;
        List<string> le = new List<string>();
        List<Resolution> tr = new List<Resolution>();
        foreach(Resolution rx in r) {
            // Filter resolutions. Things below this level don't make much sense imo.
            if(rx.width>=1024 && rx.height>=768) {
                if(Screen.width==rx.width && Screen.height==rx.height) {
                    // tr.Count before the Add is the index the entry is about to get.
                    current = tr.Count;
                }
                tr.Add(rx);
                le.Add(rx.width+"x"+rx.height);
            }
        }
        reslist = tr.ToArray();
        
        msVidResolution.elements = le.ToArray();
        // When the screen size matches none of the listed modes, the switch keeps whatever value
        // it had before.
        if(current!=-1)
            msVidResolution.SetCurrentValue(current, true);
    }
    
    private List<KeyEntry> kelist;
    private bool keysinitialized;
    
    private void InitKeys()
    {
        // init key controls
        if (!keysinitialized) {
            kelist = new List<KeyEntry>();
            
            for (int i = 0; i < cInput.length; i++) {
                string name = cInput.GetText(i);
                
                GameObject go = NGUITools.AddChild(keyParent.gameObject, KeyPrefab.gameObject);
                KeyEntry key = go.GetComponent<KeyEntry>();
                // Names are numbered from 01, so with D2 the tenth row is keyentry_10.
                go.name = string.Format ("keyentry_{0:D2}", i + 1);
                
                key.SetKey(i, keyScrollview, skipKeys.ContainsItem(name));
                // Hovering either button of a row can center the scroll view on it; OnButtonHover
                // does this only while a controller is active.
                UIEventListener.Get(key.btMain.gameObject).onHover = OnButtonHover;
                UIEventListener.Get(key.btAlt.gameObject).onHover = OnButtonHover;

                kelist.Add(key);
            }
            
            keyParent.Reposition();
            keyScrollview.ResetPosition();
            keyCenterOn = keyScrollview.GetComponent<UICenterOn>();

            keysinitialized = true;
            
            // setup keyguideway
            for (int i = 0; i < kelist.Count; i++) {
                UIKeyNavigation uiknMain = kelist[i].btMain.GetComponent<UIKeyNavigation>();
                UIKeyNavigation uiknAlt = kelist[i].btAlt.GetComponent<UIKeyNavigation>();
                
                if(uiknMain == null || uiknAlt == null)
                    continue;
                
                if (i == 0) {
                    uiknMain.startsSelected = true;
                    uiknMain.onUp = uiknAlt.onUp = btOk.gameObject;
                }
                else {
                    uiknMain.onUp = kelist[i - 1].btMain.gameObject;
                    uiknAlt.onUp = kelist[i - 1].btAlt.gameObject;
                }

                if (i == kelist.Count - 1)
                    uiknMain.onDown = uiknAlt.onDown = btResetKeys.gameObject;
                else {
                    uiknMain.onDown = kelist[i + 1].btMain.gameObject;
                    uiknAlt.onDown = kelist[i + 1].btAlt.gameObject;
                }
            }

            // link in reset key button
            btResetKeys.GetComponent<UIKeyNavigation>().onUp = kelist[kelist.Count - 1].btMain.gameObject;
        }

        // update invisible keys
        UpdateKeyVisibility();
    }

    void OnButtonHover(GameObject go, bool state) {
        if (state && InputControl.ControllerActive) {
            keyCenterOn.CenterOnAdv(go.transform);
        }
    }
    
    private void UpdateKeyVisibility()
    {
        foreach (KeyEntry key in kelist) {
            // Rows get the console's active state when a console instance exists, and false
            // otherwise.
            if (CraftyConsole.inst != null) {
                key.UpdateVis(CraftyConsole.Active);
            }
            else {
                key.UpdateVis(false);
            }
        }

        // Asks the grid to re-layout, since the visibility changes can alter which rows are laid
        // out.
        keyParent.repositionNow = true;
    }


    /// <summary>
    /// Show the settings window.
    /// </summary>
    public override void Show() {
        base.Show();
        
        // Must be set before any switch is assigned, because assigning a Value can fire the
        // onChange handlers registered in Start.
        initializing = true;
        
        // Keeps the language as it was on opening, so RestoreAndClose can put it back after a live
        // change.
        clang = LocaControl.Language;
        lblVersion.text = GameVersion.ver;
        
        // init state
        msVolSound.Value = Mathf.RoundToInt(PersistentDataController.soundset.ui*10);
        msVolOverall.Value = Mathf.RoundToInt(PersistentDataController.soundset.master*10);
        msVolMusic.Value = Mathf.RoundToInt(PersistentDataController.soundset.music*10);
        
        // resolutions
        InitResolution();
        
        // quality
        msVidFullscreen.Value = Screen.fullScreen ? 1 : 0;
        msVidQuality.Value = QualitySettings.GetQualityLevel();
        msVidAA.Value = Array.FindIndex(aalevels, lvl => lvl==PersistentDataController.video.antialias);
        msVidVSync.Value = QualitySettings.vSyncCount;
        msVidDoF.Value = PersistentDataController.video.dof;
        msVidAutoqual.Value = PersistentDataController.video.autoquality;
        // A stored frame rate that is not in framelimits gives -1 from FindIndex, and this is
        // clamped to 0.
        int fridx = Mathf.Max(0,Array.FindIndex(framelimits, lvl => lvl==PersistentDataController.video.targetframerate));
        msVidFramelimit.Value = fridx; //targetframerate
        
        // general
        msGenApStorage.Value = PersistentDataController.general.apStorage ? 1 : 0;
        msGenApBreakdown.Value = PersistentDataController.general.apBreakdownAcc ? 1 : 0;
        msGenApBank.Value = PersistentDataController.general.apBank ? 1 : 0;
        msGenFastspeed.Value = PersistentDataController.general.fastSpeed;
        msGenNormalspeed.Value = PersistentDataController.general.normalSpeed;
        msGenHeatmap.Value = PersistentDataController.general.heatmap;
        
        // language
        msLanguage.Value = strLanguage.IndexOf(LocaControl.Language);
        
        // keys
        InitKeys();
        
        // Cleared only after every switch, the resolution list and the key rows have been set up,
        // so from then on changes are applied live.
        initializing = false;
    }

    protected override void Update() {
        // The whole update, base behaviour included, is skipped while a WindowMCP instance exists.
        if (WindowMCP.inst != null )
            return;
        
        base.Update();

        // handle close window, for dialog windows
        if (IsVisible && cInput.GetKeyDown("CloseWindow")) {
            // The CloseWindow key goes through OnBtClose, so it also discards unsaved changes.
            OnBtClose();
        }
    }

    public void OnTabChanged() {
        if (UIToggle.current.value) {
            var oknav = btOk.GetComponent<UIKeyNavigation>();
            var cnav = btCancel.GetComponent<UIKeyNavigation>();

            if (oknav == null || cnav == null)
                return;

            int tab = 0;
            // The tab number is the first character of the toggle's name. If it fails to parse,
            // tab stays 0 and the default case wires the general tab.
            Int32.TryParse(UIToggle.current.name.Substring(0,1), out tab);
            switch(tab) {
                case 1:
                    oknav.onUp = msVidAutoqual.gameObject;
                    cnav.onUp = msVidDoF.gameObject;
                    oknav.onDown = msVidQuality.gameObject;
                    cnav.onDown = msVidResolution.gameObject;
                    break;
                case 2:
                    oknav.onUp = msVolSound.gameObject;
                    cnav.onUp = msVolSound.gameObject;
                    oknav.onDown = msVolOverall.gameObject;
                    cnav.onDown = msVolOverall.gameObject;
                    break;

                case 3:
                    oknav.onUp = btResetKeys.gameObject;
                    cnav.onUp = btResetKeys.gameObject;
                    // Needs the key rows that InitKeys builds; OK leads down to the first row's
                    // alternate button and Cancel to its main button.
                    oknav.onDown = kelist[0].btAlt.gameObject;
                    cnav.onDown = kelist[0].btMain.gameObject;
                    break;

                default:
                    oknav.onUp = msGenApBank.gameObject;
                    cnav.onUp = msGenHeatmap.gameObject;
                    oknav.onDown = msLanguage.gameObject;
                    cnav.onDown = msLanguage.gameObject;
                    break;
            }
        }
    }
}
