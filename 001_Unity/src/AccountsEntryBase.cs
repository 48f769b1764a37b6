/*
 * Base behaviour for an expandable accounts row. SetCompany decides from FinancialReport.ALLINCOME
 * whether the row counts as income, applies matching button colours, then calls the subclass's
 * UpdateAccount. A click toggles a sub-panel by tweening the panel size and the row position by
 * tPosDelta, and a parent row resizes in step so nested rows stay aligned. A static flag shared by
 * all rows blocks further clicks until the position tween finishes and AnimationDone clears it.
 */
using UnityEngine;
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Report;

public class AccountsEntryBase : MonoBehaviour {
	
	public Translate lblCaption;
	public UILabel posValue;
	public UILabel negValue;
	public UIButton btBg;
	public TweenPanel tPanel;
	public AccountsEntryBase tParentAccount;
	public TweenPosition tPos;
	public float tPosDelta;
	public ReportGroup account; 
	
	public Color defaultNegColor = new Color(1f,0.9372549f,0.9372549f,0.15294118f);
	public Color hoverNegColor = new Color(1f,0.9372549f,0.9372549f,0.5529412f);
	public Color pressNegColor = new Color(1f,0.9372549f,0.9372549f,0.7921569f);
	
	public UISprite subElementArrow;
	
	protected Company comp;
	
	protected bool ispos = false;
	protected UILabel val;
	
	private bool colset = false;
	private Color defaultPosColor;
	private Color hoverPosColor;
	private Color pressPosColor;
	
	protected AttachY ay;
	
	/// <summary>
	/// Shared by every row, so only one open or close animation can start at a time; it is reset in
	/// Start and in AnimationDone.
	/// </summary>
	private static bool animating;
	
	private void Start() {
		animating = false;
		EventDelegate.Add(btBg.onClick, HandleClick);
		UIEventListener.Get(btBg.gameObject).onHover = OnHoverElement;
		ay = GetComponent<AttachY>();
		if(tPos!=null){
			EventDelegate.Add(tPos.onFinished, AnimationDone);
		}
		
		//off situation
		if(tPanel==null){
			subElementArrow.gameObject.SetActive(false);
		}
	}
	
	protected virtual void OnHoverElement(GameObject go, bool state){
		
	}
	
	public void SetCompany(Company cc){
		comp = cc;
		ispos = false;
		foreach(ReportGroup rg in FinancialReport.ALLINCOME){
			if(rg==account){ ispos = true; break; }
		}
		
		// The button's own colours are captured only on the first call. Later calls, after
		// UpdateColor has replaced them with the negative set, can still restore the original
		// positive colours.
		if(!colset){
			defaultPosColor = btBg.defaultColor;
			hoverPosColor = btBg.hover;
			pressPosColor = btBg.pressed;
			colset = true;
		}
		
		UpdateColor();
		UpdateAccount();
	}
	
	protected void UpdateColor(){
		if(!ispos){
			btBg.defaultColor = defaultNegColor;
			btBg.hover = hoverNegColor;
			btBg.pressed = pressNegColor;
			btBg.UpdateColor(true);
		} else {
			btBg.defaultColor = defaultPosColor;
			btBg.hover = hoverPosColor;
			btBg.pressed = pressPosColor;
			btBg.UpdateColor(true);
		}
	}
	
	public virtual void UpdateAccount(){
		
	}
	
	/// <summary>
	/// Rows start closed. AnimationDone reads this flag to flip the arrow, and IncreaseSize and
	/// DecreaseSize do nothing for a closed row.
	/// </summary>
	bool cclosed = true;
	
	protected virtual void AnimationDone (){
		animating = false;
		if(ay!=null) ay.enabled = true;
		subElementArrow.flip = cclosed? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
	}
	protected virtual void HandleOpenPanel(){
		Vector3 pos =  transform.localPosition;
		tPanel.gameObject.SetActive(true);
		
		SetTPanelMove(tPosDelta);
		
		tPos.from = pos;
		pos.y+= tPosDelta;
		tPos.to = pos;
		
		tPos.tweenFactor = 0;
		tPos.PlayForward();
		
		tPanel.PlayForward();
		// AttachY is switched off while the tween moves the row and switched back on in
		// AnimationDone.
		if(ay!=null) ay.enabled = false;
		
		if(tParentAccount!=null){
			tParentAccount.IncreaseSize(Mathf.Abs(tPosDelta));
		} 
		cclosed = false;
	}
	
	protected virtual void HandleClosePanel(){
		Vector3 pos = transform.localPosition;
		
		SetTPanelMove(-tPosDelta);
		
		tPos.to = pos;
		pos.y-= tPosDelta;
		tPos.from = pos;
		
		tPos.tweenFactor = 1;
		tPos.PlayReverse();
		
		tPanel.PlayForward();
		if(ay!=null) ay.enabled = false;
		
		if(tParentAccount!=null){
			tParentAccount.DecreaseSize(Mathf.Abs(tPosDelta));
		}
		cclosed = true;
	}
	
	/// <summary>
	/// Restarts the panel tween from its current state: the offset moves by half of delta and the
	/// size shrinks by delta. For example, delta 40 raises offset y by 20 and lowers size y by 40.
	/// </summary>
	private void SetTPanelMove(float delta){
		tPanel.tweenFactor = 0;
		tPanel.SetStartToCurrentValue();
		Vector2 v = tPanel.offsetFrom;
		v.y += delta/2;
		tPanel.offsetTo = v;
		v = tPanel.sizeFrom;
		v.y -= delta;
		tPanel.sizeTo = v;
	}
	
	/// <summary>
	/// Called on the parent when a child row closes. It moves this open row and adjusts tPosDelta
	/// by the same amount, so a later close of this row undoes the combined movement.
	/// </summary>
	private void DecreaseSize(float delta){
		if(cclosed)return;
		SetTPanelMove(delta);
		tPos.SetStartToCurrentValue();
		
		Vector3 pos = tPos.from;
		pos.y += delta;
		tPos.to = pos;
		
		tPos.tweenFactor = 0;
		if(ay!=null) ay.enabled = false;
		tPosDelta += delta;
		tPanel.PlayForward();
		tPos.PlayForward();
	}
	private void IncreaseSize(float delta){
		if(cclosed)return;
		SetTPanelMove(-delta);
		tPos.SetStartToCurrentValue();
		
		Vector3 pos = tPos.from;
		pos.y -= delta;
		tPos.to = pos;
		
		tPos.tweenFactor = 0;
		if(ay!=null) ay.enabled = false;
		tPosDelta -= delta;
		tPanel.PlayForward();
		tPos.PlayForward();
	}
	
	void HandleClick(){
		if(tPanel!=null && tPos!=null && !animating){
			animating = true;
			if(cclosed){
				HandleOpenPanel();
			} else {
				HandleClosePanel();
			}
		}
	}
	
	/// <summary>
	/// In the editor, keeps the caption key matched to the chosen report group as "rg_" plus the
	/// group name.
	/// </summary>
	void OnValidate(){
		if(lblCaption!=null){
			lblCaption.langkey = "rg_"+account.ToString();
		}
	}
}
