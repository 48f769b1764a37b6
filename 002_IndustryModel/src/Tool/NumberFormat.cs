namespace IndustryModel.Tool
{
	/// <summary>
	/// Number formatting as extension calls; all hand on to GlobalTools.nf.
	/// </summary>
	public static class NumberFormat
	{
		public static string nf(this int val, string fmt = "N0")
		{
			return GlobalTools.nf(val, fmt);
		}

		public static string nf(this float val, string fmt = "N0")
		{
			return GlobalTools.nf(val, fmt);
		}

		public static string nf(this double val, string fmt = "N0")
		{
			return GlobalTools.nf(val, fmt);
		}
	}
}
