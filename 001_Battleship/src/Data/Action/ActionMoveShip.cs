/*
 * Moves one ship of the acting player's fleet to a new location and rotation for the ability's
 * energy cost, as an undoable action. The ship is chosen by m_FleetIndex. The starting location
 * and rotation are stored in the action as the caller gave them, so Undo restores those values
 * rather than reading them from the ship. Do and Undo both detach the ship from the grid, change
 * its location and rotation, reattach it, then adjust energy.
 */
using UnityEngine;
using System;

using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
	[Serializable]
	public class ActionMoveShip : GameAction
	{
		[NonSerialized]
		public static String TYPE_ID = "MV";

		[SerializeField]
		public Ability m_Ability = null;

		[SerializeField]
		public int m_FleetIndex = -1;

		[SerializeField]
		public Coord m_TargetDestination;

		[SerializeField]
		public Coord.Rotation m_TargetRotation;

		[SerializeField]
		public Coord m_StartPosition;

		[SerializeField]
		public Coord.Rotation m_StartRotation;

		public ActionMoveShip() : base() {}
		public ActionMoveShip(String pid, Ability ability, Coord origin, Coord.Rotation originalRotation, Coord destination, Coord.Rotation rotation, int fleetIndex)
        : base(TYPE_ID, pid)
		{
			m_Ability = ability;
			m_TargetDestination = destination;
			m_TargetRotation = rotation;
			m_StartPosition = origin;
			m_StartRotation = originalRotation;
			m_FleetIndex = fleetIndex;
		}

		public static GameAction DeserialiseJson(String json)
		{
			return JsonUtility.FromJson<ActionMoveShip>(json);
		}

		public static String SerialiseJson(GameAction action)
		{
			return JsonUtility.ToJson(action as ActionMoveShip);
		}

		public static GameAction CreateInstance(String pid, params System.Object[] args)
		{
			// Argument order is ability, start location, start rotation, destination, destination
			// rotation, fleet index; each cast must match exactly.
			return new ActionMoveShip(pid, (Ability)args[0], (Coord)args[1], (Coord.Rotation)args[2], (Coord)args[3], (Coord.Rotation)args[4], (int)args[5]);
		}

		public override void BuildRules(Game game)
		{
			// The ship is looked up once here and passed to the detach and attach rules, which
			// test it against the new location and rotation.
			Ship origShip = game.GetPlayerById(playerId).fleet[m_FleetIndex];

			m_Rules = new System.Collections.Generic.List<GameRule>();
			m_Rules.Add(new GameRule( new GameHasNotEndedRule()));
			m_Rules.Add(new GameRule( new MustBePlayersTurnRule()));
			m_Rules.Add(new GameRule( new ShipMustBeDetachableRule(), origShip));
			m_Rules.Add(new GameRule( new ShipMustBeAttachableAtLocationRule(), origShip, m_TargetDestination, m_TargetRotation));
			m_Rules.Add(new GameRule( new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
			m_Rules.Add(new GameRule( new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
			if (game.GameModifiers.IsReplay == false) m_Rules.Add(new GameRule( new AbilityUsageLimitNotReachedRule(), m_Ability.id));
		}
		
		public override void Do(Game game, bool triggerChainedActions)
		{			
			EActionErrorCode error = CanDo(game);

			if (error == EActionErrorCode.NoError)
			{
				// Detaching before the location and rotation change and attaching after means each
				// GridLogic call works on the placement it is meant to change.
				Ship ship = game.GetPlayerById(playerId).fleet[m_FleetIndex];

				// Remove the ship
				Battleship.Data.Logic.GridLogic.DetachShip(game.GetPlayerById(playerId).grid, ship);

				// Move the ship
				ship.location = m_TargetDestination;
				ship.rotation = m_TargetRotation;

				// Re-attach the ship
				Battleship.Data.Logic.GridLogic.AttachShip(game.GetPlayerById(playerId).grid, ship);

				GamePlayer player = game.GetPlayerById(playerId);
				// Energy is paid after the ship has moved; the energy rule was already checked by
				// CanDo.
				player.Energy -= player.GetCostForAbility(m_Ability);
				
				base.Do(game, triggerChainedActions);
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), error.ToString());
			}
		}

		public override void Undo(Game game)
		{
			// Same detach, move and attach order as Do, but back to the stored start values.
			Ship ship = game.GetPlayerById(playerId).fleet[m_FleetIndex];

			// Remove the ship
			Battleship.Data.Logic.GridLogic.DetachShip(game.GetPlayerById(playerId).grid, ship);

			// Move the ship
			ship.location = m_StartPosition;
			ship.rotation = m_StartRotation;

			// Re-attach the ship
			Battleship.Data.Logic.GridLogic.AttachShip(game.GetPlayerById(playerId).grid, ship);

			GamePlayer player = game.GetPlayerById(playerId);
			player.Energy += player.GetCostForAbility(m_Ability);
			
			base.Undo(game);
		}

		override public String ToString()
		{
			return "moved a ship";
		}
	}
}
