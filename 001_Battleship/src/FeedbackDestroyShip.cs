/*
 * Plays the sinking of one ship, which belongs to the opponent of the action's player. Pegs on the
 * ship's cells are cleared first. Then the sunk banner, the ship's sink animation on the overlay
 * and a scaled-in icon of the sunk ship on the grid are added in that order. Starting the queue
 * first pushes the HUD message and plays the destroyed sound.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.View;
using Battleship.View.Grid;
using Battleship.Data.Action;
using Battleship.Feedback;
using UnityEngine;
using Battleship.UI.MenuSystem;
using Battleship.GameSparks;
using FENLEREN;

namespace Battleship
{
	// Contains:
	// 1. Feedback of it getting removed from the Grid
	// 2. Feedback of it being display on the side of the UI (sunk ship preview)
	
	public class FeedbackDestroyShip : FeedbackQueue
	{
		private Game m_Game;
		private ActionDestroyShip m_Action;
		
		public FeedbackDestroyShip( Game game, ActionDestroyShip action )
		{
			m_Game = game;
			m_Action = action;

			//First remove the Pegs from the grid
			Add(new FeedbackRemovePegs( game, action) );
			
			// The ship is looked up by shipFleetIndex in the fleet of the opponent of the action's
			// player, the same lookup the nested feedbacks repeat.
			Ship ship = game.GetOpponentForPlayer(m_Action.playerId).fleet[m_Action.shipFleetIndex];

			// The prefab name is the ship id plus "_sunk", loaded from Textures/SinkPrefabs;
			// Resources.Load gives null when no such prefab exists.
			string animPrefabName = ship.id + "_sunk";

			FENLEREN.Debugging.M.Log("FeedbackDestroyShip", "ship prefab: "+animPrefabName);
			GameObject sunkShipAnimPrefab = Resources.Load<GameObject>("Textures/SinkPrefabs/"+animPrefabName);

			Add(new FeedbackShipSunkBanner());
			// The overlay animation is keyed to the current player's arena.
			Add(AnimationsOverlay.AddAnimation(sunkShipAnimPrefab, game.GetCurrentPlayer().ArenaDescId));
			Add(new FeedbackShowDestroyShip(game, action));

		}

		public override void OnStart()
		{
			//Notification HUD - Display your ship is destroyed
			m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action, true);
		    AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundShipDestroyed, false);

			base.OnStart();
		}

		//Somehow say this ship has been sunk
		private class FeedbackShowDestroyShip : IFeedback
		{
			bool m_Finished;
			ActionDestroyShip m_Action;
			UIPlayerShipView m_ShipView;
			Game m_Game;

			Vector3 m_TargetScale;
			float m_AnimTime = 0.15f;
			
			GameObject m_ShipObject;

			public FeedbackShowDestroyShip( Game game, ActionDestroyShip action )
			{
				m_Action = action;
				m_Game = game;
			}
			public bool IsFinished()
			{
				return m_Finished;
			}
			public void OnEnd()
			{
			}
			public void OnStart()
			{
				//Logic
				m_Finished = false;
				GamePlayer p = m_Game.GetOpponentForPlayer(m_Action.playerId);
				Data.Grid opponentGrid = p.grid;
				Ship ship = p.fleet[m_Action.shipFleetIndex];


				//UI
				IGridView opponentGridView = p.UIGridView;
				UIGridView uiGridView = opponentGridView as UIGridView;

				// Banners on the ship owner's side are marked destroyed only when the action's
				// player is the local player.
				if ( m_Action.playerId == m_Game.GetLocalPlayer().playerId )
				{
					PlayerBanner[] banners = p.UIPlayerBanners;
					if (banners != null)
					{
						for ( int i = 0; i < banners.Length; i++)
						{
							banners[i].SetShipDestroyed(ship);
						}
					}
				}
				
				m_ShipView = uiGridView.CreateShipView( ship );
				m_ShipObject = m_ShipView.shipIcon;
				m_ShipView.SetValid(false);
				m_ShipView.ShowFill(false);

				// The icon grows from zero scale in three steps: 1.5x its original scale in 0.15
				// s, 0.8x in 0.15 s, then 1x in 0.075 s, 0.375 s in all. The step is finished when
				// the last tween completes.
				m_TargetScale = m_ShipView.shipIcon.transform.localScale;
				m_ShipView.shipIcon.transform.localScale = Vector3.zero;
				_FirstAnim();
			}
			
			void _FirstAnim()
			{
				LeanTween.scale( m_ShipObject, m_TargetScale * 1.5f, m_AnimTime ).setOnComplete(_SecondAnim);
			}

			void _SecondAnim()
			{
				LeanTween.scale( m_ShipObject, m_TargetScale * 0.8f, m_AnimTime ).setOnComplete(_ThirdAnim);
			}

			void _ThirdAnim()
			{
				LeanTween.scale( m_ShipObject, m_TargetScale, m_AnimTime / 2f ).setOnComplete(_EndAnim);
			}
			
			void _EndAnim()
			{
				GameObject sunkExplosionGO = Resources.Load<GameObject>("Textures/GridAttachments/AnimPrefabs/SunkShip");
				m_Finished = true;

				int t = m_ShipView.model.transform.childCount;
			}
			public void OnUpdate() {}
		}

		private class FeedbackRemovePegs : IFeedback
		{
			private bool m_Finished;
			private Ship m_Ship;

			public FeedbackRemovePegs( Game game, ActionDestroyShip action)
			{
				GamePlayer p = game.GetOpponentForPlayer(action.playerId);
				Data.Grid opponentGrid = p.grid;
				m_Ship = p.fleet[action.shipFleetIndex];
			}

			public bool IsFinished()
			{
				return m_Finished;
			}

			public void OnEnd() {}

			/// <summary>
			/// Works in one pass: destroys the peg on the cell of each ship compartment in the grid
			/// view of the ship's own player, and is finished before OnStart returns.
			/// </summary>
			public void OnStart()
			{
				m_Finished = false;

				ShipCompartment[] shipsHP = m_Ship.compartmentList;
				
				IGridView defenderGridView = m_Ship.player.UIGridView;
				UIGridView uiGridView = defenderGridView as UIGridView;

				for (int i = 0; i < shipsHP.Length; i++)
				{
					ICellView cellView = uiGridView.GetCellByCoordinate(shipsHP[i].GetGridCoord());
					UICellView uiCellView = cellView as UICellView;
					uiCellView.DestroyPeg();
				}
				m_Finished = true;
			}

			public void OnUpdate() {}
		}
	}
}
