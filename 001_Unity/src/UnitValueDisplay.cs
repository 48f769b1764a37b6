using UnityEngine;
using IndustryModel.Tool;

/// <summary>
/// Used to show a single resource usage or supply.
/// </summary>
public class UnitValueDisplay : MonoBehaviour
{

	public Translate lblCaption;
	public UILabel lblValue;
	public UISprite sprite1;

	//Optional
	public UISprite sprite2;
		
	/// <summary>
	/// The value is shown negated, so a usage passed as a positive amount shows as negative, e.g.
	/// 12 shows as -12.
	/// </summary>
	public void SetValue(Resource rv, float val)
	{
		//Set Caption
		lblCaption.LangKey = "res_" + rv;
		
		//Show Value
		lblValue.text = (val * -1).nf("N0");
		
		//Set Image
		if(sprite1 != null)
		{
			sprite1.gameObject.SetActive(true);
			sprite1.spriteName = "res_" + rv;
		}
		
		if(sprite2 != null)
			sprite2.gameObject.SetActive(false);
	}

	//Manual caption
	public void SetValue(string cap, string val)
	{
		//Set Caption
		lblCaption.LangKey = cap;
		
		//Show Value
		lblValue.text = val;
		
		//Set Image
		if(sprite1 != null)
			sprite1.gameObject.SetActive(false);
		
		// Text-only rows hide both icons so that a pooled row does not keep the icons from its
		// previous use.
		if(sprite2 != null)
			sprite2.gameObject.SetActive(false);
	}

	//one sprite cap
	public void SetValue(string cap, string val, Resource r1)
	{
		//Set Caption
		lblCaption.LangKey = cap;
		
		//Show Value
		lblValue.text = val;
		
		//Set Image
		if(sprite1 != null)
		{
			sprite1.gameObject.SetActive(true);
			sprite1.spriteName = "res_" + r1;
		}
		
		if(sprite2 != null)
			sprite2.gameObject.SetActive(false);
	}

	//two sprites cap
	public void SetValue(string cap, string val, Resource r1, Resource r2)
	{
		//Set Caption
		lblCaption.LangKey = cap;
		
		//Show Value
		lblValue.text = val;
		
		//Set Image
		if(sprite1 != null)
		{
			sprite1.gameObject.SetActive(true);
			sprite1.spriteName = "res_" + r1;
		}
		
		if(sprite2 != null)
		{
			sprite2.gameObject.SetActive(true);
			sprite2.spriteName = "res_" + r2;
		}
	}
}
