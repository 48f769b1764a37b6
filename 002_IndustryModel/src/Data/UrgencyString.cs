namespace IndustryModel.Data
{
	/// <summary>
	/// Message priorities by how urgent a message is; the UI colours and pauses by these values
	/// (2 green, 4 red, 5 pauses).
	/// </summary>
	public enum UrgencyString
	{
		DayNotable = 1,
		ReportSuccess = 2,
		DayGood = 4,
		TooltipWarning = 5
	}
}
