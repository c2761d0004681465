/*
 * Slides the camera along x between fixed positions: CAMERA_POSITIONS[0] and [1] for the two
 * battle grids, and [2] while the local player deploys. _GetGridToShow picks the target from whose
 * turn it is, the current player's logic, and whether either player's view has finished updating.
 * Refresh moves the camera toward that target, and IsReady reports when it has arrived exactly.
 * Destroy parks the camera at a fixed position.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.Data.Descriptor;
using Data = Battleship.Data;

namespace Battleship.View {
	public class GameView : IView {
		Battleship.Data.Game m_Game;
		string m_LocalPlayer;
		Camera m_Camera;
		readonly float[] CAMERA_POSITIONS = new float[] { 24.3f, 4.3f, 0 };

		public GameView(Battleship.Data.Game game, string localPlayer, Camera camera) {
			m_Game = game;
			m_LocalPlayer = localPlayer;
			m_Camera = camera;
		}
			
		bool ShowLocalGrid() {
			return m_Game.currentPlayerTurn == m_LocalPlayer;
		}
			
		public void Destroy()
		{
			m_Camera.transform.position = new Vector3(19.5f, 10, 4.5f);
		}

		float _GetGridToShow(bool invert = false)
		{
			// a picks grid 0 on the local player's turn or when there is no current player, and 1
			// otherwise. The next check flips it when there is no current player or when the
			// current player's logic asks to show its own grid.
			int a = 	(m_Game.currentPlayerTurn == m_LocalPlayer || m_Game.GetCurrentPlayer() == null) ? 0 : 1;

			if (m_Game.GetCurrentPlayer() == null || m_Game.GetCurrentPlayer().Logic.ShowOwnGrid())
			{
				a = 1 - a;
			}
			
			// If a player's view is not yet ready, a becomes 1 when the local player is that
			// player and 0 otherwise, overriding the turn-based choice. The current player's
			// opponent is checked before the current player.
			if (m_Game.GetOpponentForPlayer(m_Game.currentPlayerTurn) != null && !m_Game.GetOpponentForPlayer(m_Game.currentPlayerTurn).View.IsReady())
			{
				a = m_Game.GetLocalPlayer().playerId == m_Game.GetOpponentForPlayer(m_Game.currentPlayerTurn).playerId ? 1 : 0;
			}
			else if (m_Game.GetCurrentPlayer() != null && !m_Game.GetCurrentPlayer().View.IsReady())
			{
				a = m_Game.GetLocalPlayer().playerId == m_Game.currentPlayerTurn ? 1 : 0;
			}

			// During deployment this position wins over everything else, including invert.
			if (m_Game.GetLocalPlayer().state == GamePlayer.EState.DeployFleet)
			{
				return CAMERA_POSITIONS[2];
			}
			if (invert)
			{
				return CAMERA_POSITIONS[1 - a];
			}

			return CAMERA_POSITIONS[a];
		}

		float _InvertPos(float pos)
		{
			if (pos == CAMERA_POSITIONS[0])
			{
				return CAMERA_POSITIONS[1];
			}

			return CAMERA_POSITIONS[0];
		}
		
		public void Refresh(bool instant)
		{
			Vector3 pos = m_Camera.transform.position;
			
			if (instant)
			{
				pos.x = _GetGridToShow();
			}
			else
			{
				float a = _GetGridToShow();
				float b = _InvertPos(a);

				int c = a > b ? 1 : -1;
				// d is how far the camera already is along the path from b to a, as a fraction
				// from 0 to 1. Adding twice the frame time makes a full move take about half a
				// second. Example: a = 24.3, b = 4.3 and x = 14.3 give d = 0.5.
				float d = (Mathf.Max(b, a) - pos.x) / (Mathf.Max(b, a) - Mathf.Min(b, a));
				if (c == 1)
				{
					d = 1 - d;
				}

				float t = d + (Time.deltaTime * 2);
				pos.x = Mathf.Lerp(b, a, t);
				// Snapping to a ends the move slightly early, so IsReady's exact comparison
				// becomes true.
				if (t > 0.95f)
				{
					pos.x = a;
				}
			}

			m_Camera.transform.position = pos;
		}

		public bool IsReady()
		{
			return m_Camera.transform.position.x == _GetGridToShow();
		}
	}
}
