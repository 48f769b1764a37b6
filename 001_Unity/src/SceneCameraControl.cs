using UnityEngine;
using System.Collections;
using IndustryModel.Data;
using IndustryModel.Tool;
/// <summary>
/// Cycles child cameras, showing only one; when graphics memory is below complexCamAtAboveVram,
/// cameras carrying ComplexCam are skipped.
/// </summary>
public class SceneCameraControl : MonoBehaviour {
	
	public Camera[] cams;
	private int ccam = 0;
	private UIButton left;
	private UIButton right;
	public bool nextCam = false;
	public int complexCamAtAboveVram = 512;
	
	private void OnEnable(){
		cams = GetComponentsInChildren<Camera>(true);
		for(int i = 0; i<cams.Length;i++){
			Camera cc = cams[i];
			cc.gameObject.SetActive(false);	
		}
		// Starting at -1 makes the first ModifyCam(1) land on index 0 or the first usable camera
		// after it.
		ccam = -1;
		ModifyCam(1);
		SetCamera();
	}
	public void SetButtonControl(UIButton btLeft, UIButton btRight){
		left = btLeft;right = btRight;
		if(left!=null)EventDelegate.Add(left.onClick, CamClick);
		if(right!=null)EventDelegate.Add(right.onClick, CamClick);
		ModifyCam(1);
		SetCamera();
	}
	/// <summary>
	/// Steps by delta with wraparound. If every camera has ComplexCam and memory is low, it stops
	/// after one round on the last camera tried.
	/// </summary>
	void ModifyCam(int delta){
		//disable Complex Cam if vram is to small
		int tries = cams.Length;
		do {
			ccam +=delta;
			if(delta>0){
				if(ccam>=cams.Length)ccam=0;
			} else {
				if(ccam<0)ccam = cams.Length-1;
			}
			if(SystemInfo.graphicsMemorySize<complexCamAtAboveVram){
				if(cams[ccam].GetComponent<ComplexCam>()==null){
					//ok not complex
					break;
				} else {
					// set to next and check again
				}
			} else {
				// we can handle everything
				break;
			}
		} while(--tries>0); //break the loop
	}
	void CamClick(){
		// The left button steps backward; any other caller steps forward.
		ModifyCam(UIButton.current==left?-1:1);
		SetCamera();
	}
	void SetCamera(){
		for(int i = 0; i<cams.Length;i++){
			Camera cc = cams[i];
			cc.gameObject.SetActive(ccam==i);
		}
	}
	/// <summary>
	/// Does not check graphics memory, so it can switch to a complex camera.
	/// </summary>
	IEnumerator AutoCamSwitch(){
		while(true){
			yield return new WaitForSeconds(10);
			ccam++;
			if(ccam>=cams.Length)ccam=0;
			SetCamera();
		}
	}
	/// <summary>
	/// Inspector toggle that steps one camera forward and then resets itself.
	/// </summary>
	void OnValidate(){
		if(nextCam){
			nextCam=false;
			ModifyCam(1);
			SetCamera();
		}
	}
}
