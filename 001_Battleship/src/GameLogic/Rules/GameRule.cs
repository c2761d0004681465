using UnityEngine;
using Battleship.Data.Action;
using Battleship.Data;
using Action = Battleship.Data.Action.GameAction;

namespace Battleship.GameLogic.Rules
{
	/// <summary>
	/// Pairs a rule with the arguments it is checked against, so one rule class can be reused with
	/// different targets or limits.
	/// </summary>
	public struct GameRule
	{
		public IActionRule rule;
		public object[] args;
		public GameRule(IActionRule rule, params object[] args)
		{
			this.rule = rule;
			this.args = args;
		}
		/// <summary>
		/// Returns NoError on success, otherwise the rule's own error code.
		/// </summary>
		public EActionErrorCode Check(Action action, Game game) 
		{
			if (rule.Check(action, game, args))
				return EActionErrorCode.NoError;
			return rule.GetCode();
		}
	}
}
