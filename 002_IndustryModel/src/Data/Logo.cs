/*
 * Stores a company logo as three part names, each with a colour index, plus a background colour;
 * the copy constructor and copyFrom copy all seven fields.
 */
using System;
using IndustryModel.Tool;

namespace IndustryModel.Data
{
	[Serializable]
	public class Logo
	{
		public string part1;

		public int part1col;

		public string part2;

		public int part2col;

		public string part3;

		public int part3col;

		public int bgcol;

		public Logo()
		{
			part1 = "logo1_01";
			part1col = 0;
			part2 = "logo2_01";
			part2col = 0;
			part3 = "logo3_01";
			part3col = 0;
			bgcol = 0;
		}

		public Logo(Logo src)
		{
			copyFrom(src);
		}

		public void copyFrom(Logo src)
		{
			part1 = src.part1;
			part1col = src.part1col;
			part2 = src.part2;
			part2col = src.part2col;
			part3 = src.part3;
			part3col = src.part3col;
			bgcol = src.bgcol;
		}

		public void RandomizeLogo(int logocnt = 10, int colcnt = 15)
		{
			// One shape number is shared by all three parts, in 1..logocnt and formatted with two
			// digits, for example 7 gives "logo1_07"; each colour is drawn separately from
			// 0..colcnt-1.
			int num = GlobalTools.RandGen.Next(1, logocnt + 1);
			part1 = $"logo1_{num:D02}";
			part2 = $"logo2_{num:D02}";
			part3 = $"logo3_{num:D02}";
			part1col = GlobalTools.RandGen.Next(colcnt);
			part2col = GlobalTools.RandGen.Next(colcnt);
			part3col = GlobalTools.RandGen.Next(colcnt);
			bgcol = GlobalTools.RandGen.Next(colcnt);
		}
	}
}
