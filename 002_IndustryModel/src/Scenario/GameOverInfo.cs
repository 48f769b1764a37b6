/*
 * Records why a game ended and, for a failed goal, which target failed; won is true only for the
 * all-targets-met and sole-survivor reasons.
 */
using System;
using IndustryModel.Scenario;

namespace IndustryModel.Scenario
{
	public class GameOverInfo
	{
		public enum Type
		{
			BankTimeout, BankShutdown, TargetFailed, Timeout, AllTargetsMet, OtherPlayerQuicker, SoleSurvivor
		}
		public GameOverInfo.Type why;
		public Target failedTarget;
		public bool won {
			get { return why == Type.AllTargetsMet || why == Type.SoleSurvivor; }
		}
		public GameOverInfo(GameOverInfo.Type reason, Target fail = null)
		{
			why = reason;
			failedTarget = fail;
		}
	
	}
}
