/*
 * Checks chosen missed cells on the opponent's grid for intact ship compartments nearby, as an
 * undoable ability. BuildRules caps the number of targets by the ability's accuracy, lowered to
 * the number of misses on that grid, and adds a missed-cell rule for each target. Do pays the
 * cost, then for each target counts intact compartments within Range and turns the cell into
 * NEAR_MISS when the count is above zero. Undo sets every target back to MISS and refunds the
 * cost.
 */
using UnityEngine;
using System;

using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
	[Serializable]
	public class ActionNearMissDetector : GameAction
	{
		[NonSerialized]
		public static String TYPE_ID = "NM";

		/// <summary>
		/// Distance around each target passed to GetNumIntactCompartmentsNearLocation.
		/// </summary>
		public static int Range = 1;

		[SerializeField]
		public Coord[] m_TargetCoords;

		[SerializeField]
		public Ability m_Ability = null;

		public ActionNearMissDetector() : base() {}
		public ActionNearMissDetector(String pid, Ability ability, Coord[] targets) : base(TYPE_ID, pid)
		{
			m_Ability = ability;
			m_TargetCoords = targets;
		}

		public static GameAction DeserialiseJson(String json)
		{
			return JsonUtility.FromJson<ActionNearMissDetector>(json);
		}

		public static String SerialiseJson(GameAction action)
		{
			return JsonUtility.ToJson(action as ActionNearMissDetector);
		}

		public static GameAction CreateInstance(String pid, params System.Object[] args)
		{
			return new ActionNearMissDetector(pid, (Ability)args[0], (Coord[])args[1]);
		}

		public override void BuildRules(Game game)
		{
			m_Rules = new System.Collections.Generic.List<GameRule>();
			m_Rules.Add(new GameRule( new GameHasNotEndedRule()));
			m_Rules.Add(new GameRule( new MustBePlayersTurnRule()));

			int accuracy = m_Ability.accuracy;
			Grid OpponentsGrid = game.GetOpponentForPlayer(playerId).grid;
			int numMisses = OpponentsGrid.GetNumMisses();

			// The cap cannot exceed the misses available: accuracy 3 with only 2 misses on the
			// grid gives a limit of 2.
			if (accuracy > numMisses)
			{
				accuracy = numMisses;
			}
			
			m_Rules.Add(new GameRule( new CoordLimitMatchedRule(), m_TargetCoords, accuracy));

			for (int i = 0; i < m_TargetCoords.Length; i++)
			{
				m_Rules.Add(new GameRule( new CellMustBeMissedRule(), m_TargetCoords[i]));
			}

			m_Rules.Add(new GameRule( new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
			m_Rules.Add(new GameRule( new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
			if (game.GameModifiers.IsReplay == false) m_Rules.Add(new GameRule( new AbilityUsageLimitNotReachedRule(), m_Ability.id));
		}
		
		public override void Do(Game game, bool triggerChainedActions)
		{			
			EActionErrorCode error = CanDo(game);

			if (error == EActionErrorCode.NoError)
			{
				GamePlayer player = game.GetPlayerById(playerId);
				player.Energy -= player.GetCostForAbility(m_Ability);
				
				for(int i = 0; i < m_TargetCoords.Length; i++)
				{
					Cell cellObj = game.GetOpponentForPlayer(playerId).grid[m_TargetCoords[i]];
					int numIntactCompartmentsNear = Battleship.Data.Logic.GridLogic.GetNumIntactCompartmentsNearLocation(cellObj.grid, cellObj.id, ActionNearMissDetector.Range, false);

					if (numIntactCompartmentsNear > 0)
					{
						// Cells with no intact compartments in range keep their state.
						cellObj.state = Cell.State.NEAR_MISS;
					}
				}

				base.Do(game, triggerChainedActions);
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), error.ToString());
			}
		}

		public override void Undo(Game game)
		{
			for(int i = 0; i < m_TargetCoords.Length; i++)
			{
				Cell cellObj = game.GetOpponentForPlayer(playerId).grid[m_TargetCoords[i]];
				// The missed-cell rules were checked before Do, so resetting every target to MISS
				// also covers the cells Do left unchanged.
				cellObj.state = Cell.State.MISS;
			}

			GamePlayer player = game.GetPlayerById(playerId);
			player.Energy += player.GetCostForAbility(m_Ability);
			base.Undo(game);
		}

		override public String ToString()
		{
			return "used near misses detector";
		}
	}
}
