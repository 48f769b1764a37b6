/*
 * Switches between alternative sets of level objects in a scene: one set is active at a time, and
 * within it at most one level object is shown. While enabled, each instance is registered with
 * SceneManager under its progress type. SetActiveSet must run before SetProgressLevel, which
 * refuses to act without an active set.
 */
using UnityEngine;

using IndustryModel.Data;

using System;

using System.Collections.Generic;

using IndustryModel.Tool;

public class SceneProgress : MonoBehaviour {
	
	
	[Serializable]
	public struct ProgressSet {
		public GameObject parent;
		public GameObject[] level;
	}
	
	
	public CompanySite.ProgressType type;
	public ProgressSet[] levelset;
	
	private ProgressSet activeSet;
	private int setid = -1;
	
	protected virtual void OnEnable(){
		SceneManager.RegisterProgress(this);
	}
	
	protected virtual void OnDisable(){
		SceneManager.UnregisterProgress(this);
	}
	
	/// <summary>
	/// In the editor, an empty levelset is built from children whose name contains "set", each
	/// child of such a set becoming a level in order. Sets without children are skipped.
	/// </summary>
	protected virtual void OnValidate(){
		if(levelset==null || levelset.Length==0){
			//try to find some
			List<GameObject> sets = new List<GameObject>();
			for(int i=0;i<transform.childCount;i++){
				Transform child = transform.GetChild(i);
				if(child.name.Contains("set")){
					sets.Add(child.gameObject);
				}
			}
			
			List<ProgressSet> tpset = new List<ProgressSet>();
			foreach(GameObject s in sets){
				ProgressSet ps = new ProgressSet();
				ps.parent = s;
				
				List<GameObject> lvl = new List<GameObject>();
				for(int i=0;i<s.transform.childCount;i++){
					Transform child = s.transform.GetChild(i);
					lvl.Add(child.gameObject);
				}
				if(lvl.Count>0){
					ps.level = lvl.ToArray();
					tpset.Add(ps);
				}
			}
			
			levelset = tpset.ToArray();
		}
	}
	
	public virtual int GetLevelsetCount(){
		return levelset.Length; 
	}
	
	/// <summary>
	/// An index past the end falls back to set 0; for example, with 3 sets, which=5 selects set 0.
	/// Every other set's parent is deactivated.
	/// </summary>
	public virtual void SetActiveSet(int which){
		setid = -1;
		if(levelset!=null && which < levelset.Length){
			activeSet = levelset[which];
			setid = which;
		} else if(levelset!=null && 0 < levelset.Length){
			activeSet = levelset[0];
			setid = 0;
		}
		
		if(levelset!=null){
			for(int i=0;i<levelset.Length;i++){
				levelset[i].parent.SetActive(setid == i);
			}
		}
	}
	
	public void SetProgressLevel(int which){
		if(setid == -1 || activeSet.level == null || activeSet.level.Length==0){
			Debug.LogError("Unable to Set Progress for " + name + ": No activeSet defined!", this);
			return;
		}
		// Values above the last level clamp to it, so 7 with 4 levels shows level 3. A negative
		// value matches no index and hides all levels.
		which = Mathf.Min(which, activeSet.level.Length-1);
		// enable only which, disable all others
		for(int i=0;i<activeSet.level.Length;i++){
			activeSet.level[i].SetActive(i==which);
		}
	}
	
}
