/*
 * Lets the player aim a pattern-shaped guided-projectile ability at the opponent's grid, then
 * turns that pattern into a set of target cells on accept. Enter looks up the ability, builds its
 * pattern of offsets and places a preview on the opponent's grid view. While the mouse button is
 * held, Update moves the anchor and the preview, but only to anchors where the whole pattern lies
 * on the grid and at least one of its cells is still attackable. Accept picks the targets around
 * the current anchor and runs the action through the game. On success it calls Exit, which removes
 * the preview so that Update reports the state as finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using FENLEREN.Analytics;
using FENLEREN.Debugging;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.View.Grid;

namespace Battleship.GameLogic.Player.States
{
	public class HGuidedProjectiles : PlayerState
	{
    /// <summary>
    /// Anchor cell that the pattern offsets are added to; Exit resets it to (0,0), so the next
    /// Enter starts the preview there.
    /// </summary>
    Coord m_CurrentLocation = new Coord(0, 0);
    /// <summary>
    /// Result of _IsValidLocation for the current anchor and the gate for IsAcceptAvailable; Update
    /// only ever sets it to true, because invalid cells under the pointer leave the anchor
    /// unchanged.
    /// </summary>
    bool m_CanFire = true;
		public HGuidedProjectiles(Game game, GamePlayer player) : base (game, player)
		{
		}

		bool m_Exit = false;
		private Ability m_Ability;
		/// <summary>
		/// Offsets relative to m_CurrentLocation, built from the ability in Enter.
		/// </summary>
		Coord[] m_Pattern;
		private IGridView m_GridView;
    private IGridCellGroupAttachment m_PreviewGuidedProjectile;

		public override void Enter()
		{
			base.Enter();

			m_Ability = m_Player.FindAbility(Battleship.Data.Action.ActionGuidedProjectiles.TYPE_ID);
			if (m_Ability != null)
			{
				m_Pattern = Utils.CreatePatternFromAbility(m_Ability);
			}
			m_Exit = false;

			m_GridView = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;
      m_PreviewGuidedProjectile =
          m_GridView.attachmentFactory.CreateGuidedProjectilesPreview(m_Pattern, m_CurrentLocation);
      // The starting anchor can fail the check, for example when pattern offsets fall off the grid
      // at (0,0), so Accept stays unavailable until the player drags to a valid cell.
      m_CanFire = _IsValidLocation(m_CurrentLocation);
		}

    /// <summary>
    /// Returns false as soon as any pattern cell around coord comes back null from the grid
    /// indexer, and true only if every cell exists and at least one of them is attackable.
    /// </summary>
    private bool _IsValidLocation(Coord coord)
		{
			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			bool foundUnattackedCell = false;
			for (int i = 0; i < m_Pattern.Length; i++)
			{
				Cell cell = grid[coord + m_Pattern[i]];
				if (cell == null)
				{
					return false;
				}
				else if (cell.IsAttackable())
				{
					foundUnattackedCell = true;
				}
			}
			return foundUnattackedCell;
		}

    public override bool Update()
		{
			// Uses the held button rather than the press, so the preview follows the pointer
			// during a drag; cells that fail the check leave the previous anchor and preview in
			// place.
			if (Input.GetMouseButton(0))
			{
				ICellView cell = m_GridView.GetCellByPosition(Input.mousePosition);
				Cell cellData = cell == null ? null : cell.data;
				if (cellData != null)
				{
					Coord c = cellData.id;
					if (_IsValidLocation(c))
					{
            m_CanFire = true;
            m_CurrentLocation = c;
						m_PreviewGuidedProjectile.SetLocation(c);
					}
				}
			}

			return m_Exit;
		}

		/// <summary>
		/// First collects every pattern cell that holds an attackable ship part. If that gives
		/// fewer than accuracy, it tops up with random attackable pattern cells, which may be empty
		/// water. It then draws the result in random order from the collected list. Example: with
		/// accuracy 3 and one attackable ship cell among 9 pattern cells, the ship cell is always
		/// included, two random attackable cells join it, and all three are returned shuffled.
		/// </summary>
		private Coord[] _GetAttackCoordsFromPattern()
		{
			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;

			#region Attack All Pattern Cells
			List<Coord> potentialCoords = new List<Coord>();

			for (int i = 0; i < m_Pattern.Length; i++)
			{
        Cell cell = grid[m_CurrentLocation + m_Pattern[i]];
				if (cell != null && cell.ship != null && cell.IsAttackable())
				{
					potentialCoords.Add(cell.id);
				}
			}
			#endregion Attack All Pattern Cells

			if (potentialCoords.Count < m_Ability.accuracy)
			{
				#region Attack Random Cells Inside The Pattern
				// Partial Fisher–Yates: each pass picks an index among the first randomAreaSize
				// entries and then overwrites it with the last unused entry, so every offset is
				// tried at most once and the loop runs at most pattern-length passes.
				List<Coord> randomCells = new List<Coord>(m_Pattern);

				int randomAreaSize = randomCells.Count;

				while (potentialCoords.Count < m_Ability.accuracy && randomAreaSize > 0)
				{
					int randomIndex = GameController.s_Random.Next(randomAreaSize);

	        Cell cell = grid[m_CurrentLocation + randomCells[randomIndex]];
					// The Contains check skips ship cells that the first pass already took.
					if (cell != null && !potentialCoords.Contains(cell.id) && cell.IsAttackable())
					{
						potentialCoords.Add(cell.id);
					}

					--randomAreaSize;
					randomCells[randomIndex] = randomCells[randomAreaSize];
				}
				#endregion Attack Random Cells Inside The Pattern
			}

			int numCoordsToAttack = Mathf.Min(m_Ability.accuracy, potentialCoords.Count);
			Coord[] attackCoords = new Coord[numCoordsToAttack];

			#region Chose Random Cells To Attack From The Potentials List
			// this is a fail safe in case the list of potential cells turned out to be less than the ability's accuracy value
			// if this happens - the ability will just damage fewer cells, and that's it, no reason to throw exceptions
			for (int i = 0; i < numCoordsToAttack; i++)
			{
				// use random to get one of the coords from the potentials list
				int potentialIndex = GameController.s_Random.Next(0, potentialCoords.Count);
				attackCoords[i] = potentialCoords[potentialIndex];

				// remove it from the list to make sure we don't re-attack the same coordinates again
				potentialCoords.RemoveAt(potentialIndex);
			}
			#endregion Chose Random Cells To Attack From The Potentials List

			return attackCoords;
		}

		public override void Accept()
		{
			// Targets are drawn at accept time, so if ExecuteAction fails and Accept is called
			// again, a fresh random set is drawn.
			ActionGuidedProjectiles action = 
				new ActionGuidedProjectiles(m_Player.playerId, m_Ability, _GetAttackCoordsFromPattern());

			EActionErrorCode result = m_Game.ExecuteAction(action);
			if (result == EActionErrorCode.NoError)
			{
				AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AbilityUsed")
					.AddParameter("Type", "GuidedProjectiles")
					.AddParameter("Commander", m_Player.commanderId));
				// Exits only on success; on an error code the state stays open with its preview
				// for another attempt.
				Exit();
			}
		}

    public override bool IsAcceptAvailable()
		{
			return m_CanFire && !m_Exit;
		}

		public override bool IsCancelAvailable()
		{
			return true;
		}

		public override void Cancel()
		{
			Exit();
		}

		public override void Exit()
		{
			m_Exit = true;
      m_CurrentLocation = new Coord(0, 0);
      // The null check lets Exit run more than once, for example Cancel after a successful Accept,
      // without touching a released preview.
      if (m_PreviewGuidedProjectile != null)
      {
        m_PreviewGuidedProjectile.Deactivate();
        m_PreviewGuidedProjectile = null;
      }
    }

		public override string GetInstructions()
		{
			return "Guided Projectiles: Will hit " + m_Ability.accuracy + " random ship pieces";
		}
	}
} // namespace Battleship.GameLogic.Player.States
