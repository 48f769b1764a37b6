/*
 * Holds the effects collected for a calculation; AddBuildingEffect turns a building's main
 * production value, given as a percentage, into a multiplier. For buy cost and construction time
 * the sign is flipped, so a value of 20 becomes a factor of 0.8 instead of 1.2.
 */
using System;
using System.Collections.Generic;
using IndustryModel.Event;
using IndustryModel.Tool;
using IndustryModel.Unit;

namespace IndustryModel.Data
{
	[Serializable]
	public class EffectList
	{
		public List<AbstractEffect> effect;

		public EffectList()
		{
			effect = new List<AbstractEffect>();
		}

		public void Reset()
		{
			effect.Clear();
		}

		public void AddBuildingEffect(Building bld)
		{
			BuildingEffect buildingEffect = new BuildingEffect();
			ResourceValue mainProductionValue = bld.MainProductionValue;
			buildingEffect.res = mainProductionValue.type;
			if (buildingEffect.res == Resource.buyCost || buildingEffect.res == Resource.constructionTime)
			{
				mainProductionValue.val *= -1f;
			}
			buildingEffect.Multiplier = 1f + mainProductionValue.val / 100f;
			buildingEffect.origin = bld.CaptionKey;
			effect.Add(buildingEffect);
		}
	}
}
