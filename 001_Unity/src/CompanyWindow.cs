using IndustryModel.Data;
/// <summary>
/// This is the base class for windows that display company information.
/// </summary>
public class CompanyWindow : BaseWindow {
	/// <summary>
	/// The current company.
	/// </summary>
	protected Company cc;

	public override void Show ()
	{
		// The update handler is only added when the window goes from hidden to shown, so a
		// repeated Show does not add it twice.
		if(!vis)
		{
			//Update Events & Show
			if(cc != null)
				cc.OnDataUpdate += UpdateData;
		}
		base.Show();
	}

	public override void Hide ()
	{
		base.Hide();

		//Unregister Events
		if(cc != null)
			cc.OnDataUpdate -= UpdateData;	
	}

	/// <summary>
	/// Set a given company
	/// </summary>
	/// <param name="newcomp">Newcomp.</param>
	public virtual void SetCompany(Company newcomp)
	{
		//Switch binds
		if(cc != null)
			cc.OnDataUpdate -= UpdateData;	
		
		// newcomp must not be null while the window is visible; UpdateData is called right away
		// either way.
		cc = newcomp;
		
		//If still visible, bind
		if(vis)
			cc.OnDataUpdate += UpdateData;
		
		//Update Info Display
		UpdateData();
	}

	protected virtual void UpdateData()
	{
	}
}
