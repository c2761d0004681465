/*
 * Lets the player relocate or rotate one of their own ships on their own grid. Enter hides the
 * fleet's ship views and builds a detached copy of each, and the player drags or taps those
 * copies; the fleet itself does not change during the state. Each Update checks every movable copy
 * against the grid and the other copies to set validity and the instruction text. Accept sends the
 * moved copy's location and rotation, together with the ship's current placement, as a move
 * action. Exit destroys the copies and shows the real views again.
 */
using System.Collections.Generic;
using Battleship.View;
using Battleship.View.Grid;
using UnityEngine;

using FENLEREN.Analytics;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;

namespace Battleship.GameLogic.Player.States
{
	public class HMoveShipState : PlayerState
	{
		/// <summary>
		/// Turns true once the hold lasts over 0.5 s or the pointer leaves the pressed cell; a
		/// release before that counts as a tap, which rotates the ship.
		/// </summary>
		bool m_Dragging = false;
		float m_DragTime = 0;
		/// <summary>
		/// Grid cell under the pressed compartment at press time, used to tell that the pointer has
		/// moved.
		/// </summary>
		Coord m_DragCoord;

		/// <summary>
		/// The one copy being moved this turn, or null when no copy differs from its starting
		/// placement; while it is set, only this copy takes input.
		/// </summary>
		UIPlayerShipView m_MovedShip;
		UIPlayerShipView m_SelectedShip;
		/// <summary>
		/// Id of the pressed compartment in the ship's unrotated frame; the ship's location plus
		/// this offset rotated by the ship's rotation gives that compartment's grid cell.
		/// </summary>
		Coord m_Offset = new Coord(0, 0);
		Coord.Rotation m_ShipOriginalRotation;
		string m_Instruction = "Start Moving A Ship";
		/// <summary>
		/// Placement recorded when m_MovedShip was chosen, used to notice when the ship is put
		/// back.
		/// </summary>
		Coord m_ShipOriginalPosition = new Coord();
		bool m_Exit;

		/// <summary>
		/// False when any movable copy sits in an invalid position; it gates Accept.
		/// </summary>
		bool m_Valid = true;
		List<UIPlayerShipView> m_Ships = new List<UIPlayerShipView>();

		public HMoveShipState(Game game, GamePlayer player) : base (game, player)
		{
		}

		/// <summary>
		/// Maps a GridLogic error code to text. NONE first falls into the default case, but the
		/// checks below replace that text with a prompt that depends on whether a ship is being
		/// moved.
		/// </summary>
		private string _GetInstruction(int errorCode)
		{
			string tempInstruction = string.Empty;
			switch (errorCode)
			{
				case (int)GridLogic.ErrorCode.ATTACH_NON_EMPTY_CELL:
					{
						tempInstruction = "Ship is colliding with another ship";
						break;
					}
				case (int)GridLogic.ErrorCode.ATTACH_NON_UNATTACKED_CELL:
					{
						tempInstruction = "Ship is positioned on top of and Attacked cell";
						break;
					}
				case (int)GridLogic.ErrorCode.ATTACH_OUT_OF_BOUNDS:
					{
						tempInstruction = "Ship is not positioned within the Grid";
						break;
					}
				default:
					{
						tempInstruction = "Unknown Error";
						break;
					}
			}

			if (errorCode == (int)GridLogic.ErrorCode.NONE
				&& m_MovedShip != null)
			{
				return "Click accept to Move the ship";
			}
			else if (errorCode == (int)GridLogic.ErrorCode.NONE
				&& m_MovedShip == null)
			{
				return "Start Moving a ship";
			}

			return tempInstruction;
		}

		public override void Enter()
		{
			base.Enter();

			m_Exit = false;

			m_Valid = true;
			m_MovedShip = null;
			UIGridView tView = (UIGridView)m_Player.UIGridView;
			UIPlayerShipView[] shipViews = tView.playerShipView;
			m_Ships.Clear();
			for (int i = 0; i < shipViews.Length; i++)
			{
				GameObject shipCopyObj = new GameObject("Ship", typeof(RectTransform));
				shipCopyObj.transform.parent = tView.m_ShipLayer;
				shipCopyObj.transform.rotation = new Quaternion();
				shipCopyObj.transform.localPosition = new Vector3();
				shipCopyObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				UIPlayerShipView shipCopyView = shipCopyObj.AddComponent<UIPlayerShipView>();
				shipCopyView.Init(shipViews[i]);
				shipCopyView.Detach();
				// Copies of ships that cannot be detached get no input, so they stay put.
				shipCopyView.EnableInput(GridLogic.CanDetachShip(m_Player.grid, shipViews[i].ship) == (int)GridLogic.ErrorCode.NONE);
				// Hides the real view so that only the copy is drawn.
				shipViews[i].EnableRender(false);
				m_Ships.Add(shipCopyView);
			}

			_Reset();
			_RefreshShips();

			HighlightErrors();
		}

		public void HighlightErrors()
		{
			// Builds temporary ships from the copies, so validity follows the copies' positions
			// rather than the fleet's.
			Ship[] playerShips = new Ship[m_Ships.Count];
			for (int i = 0; i < m_Ships.Count; ++i)
			{
				playerShips[i] = m_Ships[i].CreateTempShip(i);
			}

			m_Valid = true;
			for (int i = 0; i < playerShips.Length; ++i)
			{
				// Copies of ships that cannot be detached are skipped and never mark the layout
				// invalid. Each failing copy overwrites m_Instruction, so the last failing one in
				// list order supplies the text.
				if (GridLogic.CanDetachShip(m_Player.grid, m_Player.fleet[playerShips[i].fleetIndex]) == (int)GridLogic.ErrorCode.NONE)
				{
					int test = (int)GridLogic.ShipPositionValid(m_Player.grid, playerShips[i], playerShips);
					m_Ships[i].SetValid(test == (int)GridLogic.ErrorCode.NONE);

					if (test != (int)GridLogic.ErrorCode.NONE)
					{
						m_Valid = false;
						m_Instruction = _GetInstruction(test);
					}
				}
			}

			if (m_Valid)
			{
				m_Instruction = _GetInstruction((int)GridLogic.ErrorCode.NONE);
			}
		}

		public override string GetInstructions()
		{
			return m_Instruction;
		}

		public override bool IsAcceptAvailable()
		{
			return m_Valid && m_MovedShip != null;
		}

		public override bool IsCancelAvailable()
		{
			return true;
		}

		/// <summary>
		/// While a ship is being moved, every other copy is locked and loses input, so only one
		/// ship moves per action. Otherwise each copy is unlocked and takes input exactly when its
		/// ship can be detached.
		/// </summary>
		private void _RefreshShips()
		{
			if (m_MovedShip != null)
			{
				m_MovedShip.SetLocked(false);
				m_MovedShip.EnableInput(true);

				for (int i = 0; i < m_Ships.Count; i++)
				{
					if (m_Ships[i].index != m_MovedShip.index)
					{
						m_Ships[i].SetLocked(true);
						m_Ships[i].EnableInput(false);
					}
				}
			}
			else
			{
				for (int i = 0; i < m_Ships.Count; i++)
				{
					m_Ships[i].SetLocked(GridLogic.CanDetachShip(m_Player.grid, m_Ships[i].ship) != (int)GridLogic.ErrorCode.NONE);
					m_Ships[i].EnableInput(GridLogic.CanDetachShip(m_Player.grid, m_Ships[i].ship) == (int)GridLogic.ErrorCode.NONE);
				}
			}
		}

		public override bool Update()
		{
			// Enter made the copies before the own grid was switched in and laid out again, so they
			// follow the grid's current layout, as the fleet's own views do.
			for (int i = 0; i < m_Ships.Count; i++)
			{
				m_Ships[i].Refresh(true);
			}

			// Runs every frame so that the valid and invalid marking follows the drag.
			HighlightErrors();

			if (Input.GetMouseButtonDown(0))
			{
				UIPlayerShipCompartmentView shipCompartment =
					((UIGridView)m_Player.UIGridView).GetShipCompartmentByPosition(Input.mousePosition);

				if (shipCompartment != null && shipCompartment.shipView != null)
				{
					m_SelectedShip = shipCompartment.shipView;
					// Only a press on a ship other than the moved one records a new original
					// placement; pressing the moved ship again keeps the placement it started
					// from.
					bool selectedDifferentShip = m_MovedShip == null || m_SelectedShip.index != m_MovedShip.index;

					m_Offset = shipCompartment.shipView.ship[shipCompartment.compartmentIndex].id;
					// Grid cell of the pressed compartment.
					m_DragCoord = shipCompartment.shipView.location + shipCompartment.shipView.rotation * m_Offset;

					if (selectedDifferentShip)
					{
						m_ShipOriginalPosition = m_SelectedShip.location;
						m_ShipOriginalRotation = m_SelectedShip.rotation;
						m_MovedShip = m_SelectedShip;
					}

					_RefreshShips();
				}
			}

			if (Input.GetMouseButton(0) && m_SelectedShip != null)
			{
				m_DragTime += Time.deltaTime;

				if (!m_Dragging)
				{
					// Holding for more than 0.5 seconds turns the press into a drag even if the
					// pointer never leaves the cell.
					if (m_DragTime > 0.5f)
					{
						m_Dragging = true;
					}

					Cell cell = _GetCellUnderPointer();
					if (cell != null && cell.id != m_DragCoord)
					{
						m_Dragging = true;
					}
				}

				if (m_Dragging)
				{
					Cell cell = _GetCellUnderPointer();
					if (cell != null)
					{
						Coord hit = cell.id;
						// Places the ship so that the pressed compartment sits under the pointer.
						// Example: if the rotation leaves offset (1,0) unchanged and the pointer
						// is over (4,2), the location becomes (3,2).
						Coord newLoc = hit - (m_SelectedShip.rotation * m_Offset);

						m_SelectedShip.SetLocation(newLoc);
					}
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				if (m_Dragging)
				{
					// Dropping the ship back on its original placement clears m_MovedShip, so
					// Accept becomes unavailable and all movable ships unlock again.
					if (m_SelectedShip != null && m_ShipOriginalPosition == m_SelectedShip.location && m_ShipOriginalRotation == m_SelectedShip.rotation)
					{
						m_MovedShip = null;
					}
					_RefreshShips();
					_Reset();
				}
				else if (m_SelectedShip != null)
				{
					// A tap advances the rotation by one of four steps, wrapping from 3 to 0. It
					// then shifts the location so the tapped compartment stays on the same cell.
					// Example: if that compartment was at (5,5) and the new rotation would put it
					// at (4,6), the location moves by (1,-1).
					int rotationInt = (int)m_SelectedShip.rotation;
					++rotationInt;
					rotationInt %= 4;

					Coord midPoint = m_SelectedShip.location + (m_SelectedShip.rotation * m_Offset);
					m_SelectedShip.SetRotation((Coord.Rotation)rotationInt);

					Coord newMidPoint = m_SelectedShip.location + ((Coord.Rotation)rotationInt * m_Offset);
					Coord posDelta = midPoint - newMidPoint;

					m_SelectedShip.SetLocation(m_SelectedShip.location + posDelta);

					// Four taps bring the ship back to its original rotation and position, which
					// also clears m_MovedShip.
					if (m_ShipOriginalPosition == m_SelectedShip.location && m_ShipOriginalRotation == m_SelectedShip.rotation)
					{
						m_MovedShip = null;
					}
					_RefreshShips();
					_Reset();
				}
			}

			return m_Exit;
		}

		public override void Accept()
		{
			if (m_MovedShip != null)
			{
				Ability ability = m_Player.FindAbility(ActionMoveShip.TYPE_ID);
				// The fleet ship still holds the placement from before the move, so the action
				// carries both the old and the new placement.
				Ship ship = m_Player.fleet[m_MovedShip.index];
				ActionMoveShip action = new ActionMoveShip(m_Player.playerId, ability, ship.location, ship.rotation, m_MovedShip.location, m_MovedShip.rotation, ship.fleetIndex);

				EActionErrorCode result = m_Game.ExecuteAction(action);
				if (result == EActionErrorCode.NoError)
				{
					AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AbilityUsed")
						.AddParameter("Type", "MoveShip")
						.AddParameter("Commander", m_Player.commanderId));
					Exit();
				}
			}
		}

		public override void Cancel()
		{
			Exit();
		}

		public override void Exit()
		{
			_Reset();
			UIGridView tView = (UIGridView)m_Player.UIGridView;
			UIPlayerShipView[] shipViews = tView.playerShipView;
			for (int i = 0; i < m_Ships.Count; i++)
			{
				// Relies on m_Ships being built in the same order as playerShipView, so index i
				// restores the matching real view.
				GameObject.Destroy(m_Ships[i].gameObject);
				shipViews[i].EnableRender(true);
			}
			m_Ships.Clear();
			m_Exit = true;
		}

		private Cell _GetCellUnderPointer()
		{
			ICellView cellView = m_Player.UIGridView.GetCellByPosition(Input.mousePosition);
			return cellView != null ? cellView.data : null;
		}

		/// <summary>
		/// Clears per-press input state only; m_MovedShip and its original placement are kept.
		/// </summary>
		private void _Reset()
		{
			m_Dragging = false;
			m_DragTime = 0;
			m_SelectedShip = null;
			m_Offset = new Coord();
			m_DragCoord = new Coord();
		}

		public override bool ShowOwnGrid()
		{
			return true;
		}
	}
}
