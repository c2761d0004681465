/*
 * Builds the feedback for one shot on the defender's grid. The constructor compares the cell state
 * before the shot with the state the grid now holds. From that it creates the matching peg
 * attachment on the defender's cell view at once. It then adds, in this order: a sound, an
 * optional shot banner, a pooled hit, miss or mine animation, a peg drop or peg shake, and
 * Commanders-mode energy or lesson feedback. The grid must already reflect the shot when this is
 * constructed.
 */
using System.Collections.Generic;
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Feedback;
using Battleship.View;
using Battleship.View.Grid;
using Battleship.UI.VFX;
using FENLEREN;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship
{
	public class FeedbackCellAttacked : FeedbackQueue
	{
		private Game m_Game;
		private string m_AttackingPlayerId;
		private Coord m_CellCoordinate;
		private Cell.State m_PreviousCellState;
		private Cell.State m_NewCellState;
		private int m_DefendingPlayerEnergy;

		public FeedbackCellAttacked( Game game, string attackingPlayerId, Coord cellCoordinate, Cell.State previousCellState, int defendingPlayerEnergyToShow, FeedbackShotBanner shotBanner = null )
		{
			m_Game = game;
			m_AttackingPlayerId = attackingPlayerId;
			m_CellCoordinate = cellCoordinate;
			m_PreviousCellState = previousCellState;
			m_DefendingPlayerEnergy = defendingPlayerEnergyToShow;

			GamePlayer defendingPlayer = m_Game.GetOpponentForPlayer( m_AttackingPlayerId );
			Data.Grid opponentGrid = defendingPlayer.grid;
			//Cell claculation for shot in POST (new) state
			m_NewCellState = opponentGrid[ m_CellCoordinate ].state;

			//Cell Feedback
			IGridView defenderGridView = defendingPlayer.UIGridView;
			UIGridView uiGridView = defenderGridView as UIGridView;
			ICellView cellView = uiGridView.GetCellByCoordinate( m_CellCoordinate );
			UICellView uiCellView = cellView as UICellView;
			// Colour comes from the grid style for the cell as it now stands; it is handed to the
			// peg drop feedback later.
			Color newCellColour = (Color)uiGridView.GetStyle().GetCellColour(uiGridView.isDefence, uiCellView);

			string graphicsAnimType = string.Empty;
			UIGridCellAttachment attachment = null;
			IFeedback attachedFeedbackAnim = null;
			// Defaults are a splash sound and a peg drop; a case not covered below (previous state
			// not MINE, new state neither HIT nor MISS) leaves attachment null, so only the sound
			// is added.
			EAudioFile audioFile = EAudioFile.SoundMissWaterSplash;

			//!sound feedback!
			bool dropPeg = true;
			// The mine case is checked first and wins over the new state: existing attachments on
			// the cell are deactivated and replaced by a miss peg, and the mine animation is
			// pulled with forceNew true.
			if ( m_PreviousCellState == Cell.State.MINE )
			{
				audioFile = EAudioFile.SoundMineExploding;

				List<IGridCellAttachment> cellAttachments = uiGridView.GetCellAttachments( m_CellCoordinate );
				foreach ( IGridCellAttachment att in cellAttachments )
				{
					att.Deactivate();
				}

				attachment = uiGridView.attachmentFactory.CreateCellMissAttachment( m_CellCoordinate ) as UIGridCellAttachment;
				uiCellView.SetPeg( attachment );

				graphicsAnimType = "mine";
				attachedFeedbackAnim = _GetUnityAnim( graphicsAnimType, attachment.transform, true);
			}
			else if ( m_NewCellState == Cell.State.HIT )
			{
				// Only a fresh hit gets a new peg; shooting a cell that was already MISS or HIT
				// plays a splash and, with dropPeg false, shakes the existing peg instead.
				if ( m_PreviousCellState != Cell.State.MISS && m_PreviousCellState != Cell.State.HIT )
				{
					audioFile = EAudioFile.SoundShipHit;	

					//Create peg UI (is instant)
					attachment = uiGridView.attachmentFactory.CreateCellHitAttachment(m_CellCoordinate) as UIGridCellAttachment;
					uiCellView.SetPeg( attachment );

					graphicsAnimType = "hit";
					attachedFeedbackAnim = _GetUnityAnim( graphicsAnimType, attachment.transform, false );
				}
				else
				{
					audioFile = EAudioFile.SoundMissWaterSplash;
					dropPeg = false;
				}
			}
			else if ( m_NewCellState == Cell.State.MISS )
			{
				//!sound feedback!
				audioFile = EAudioFile.SoundMissWaterSplash;
				// A cell that was already MISS gets no new peg and falls through to the shake
				// below.
				if ( m_PreviousCellState != Cell.State.MISS )
				{
					//Create peg UI (is instant)
					attachment = uiGridView.attachmentFactory.CreateCellMissAttachment( m_CellCoordinate ) as UIGridCellAttachment;
					uiCellView.SetPeg( attachment );

					graphicsAnimType = "miss";
					attachedFeedbackAnim = _GetUnityAnim( graphicsAnimType, attachment.transform, false );
				}
				else
				{
					dropPeg = false;
				}
			}
			//SOUND
			Add( new FeedbackSoundEffect( audioFile, false ) );

			//PEG
			if ( attachedFeedbackAnim != null )
			{
				//Feedback UI
				if ( shotBanner != null )
				{
					// The shot banner is added only when a new peg animation exists, so repeat
					// shots show no banner; the sound was already added ahead of it.
					Add( shotBanner );
				}

				Add( attachedFeedbackAnim );
			}
			
			bool shipIsDestroyed = uiCellView.data.ship != null && !uiCellView.data.ship.IsActive();
			// Drop and shake exclude each other: dropPeg is false only in the repeat-shot
			// branches, where the existing peg, if there is one, is shaken.
			if ( dropPeg )
			{
				if ( attachment != null )
				{
					RectTransform pegRect = attachment.GetComponent<RectTransform>();
					// set the peg non-visible
					Image image = pegRect.GetComponent<Image>();
					// The peg created above is hidden at once; making it visible is left to the
					// drop feedback that receives this attachment.
					Color color = image.color;
					color.a = 0f;
					image.color = color;

					IFeedback pegAnim = _GetDropPegAnim( uiCellView, newCellColour, attachment );
					Add( pegAnim );
				}
			}
			else if ( uiCellView.peg != null )
			{
				//Put clip shake ui on audio
				IFeedback pegShake = new FeedbackShakePeg( uiCellView, uiCellView.peg );
				Add( pegShake );
			}
			
			// In Commanders mode every resulting HIT, including a repeat shot on a HIT cell, adds
			// an energy reward for the defending player with the energy value passed in.
			if ( m_Game.GameModifiers.GameMode == EGameMode.Commanders && m_NewCellState == Cell.State.HIT )
			{
				Add(new FeedbackRewardEnergyHit( game, game.GetOpponentForPlayer( attackingPlayerId ).playerId, cellCoordinate, m_DefendingPlayerEnergy ) );
			}

			// The energy lesson is added only when the local player is the one being hit, in a
			// game against the AI in Commanders mode.
			if ( m_NewCellState == Cell.State.HIT && m_Game.GetLocalPlayer().playerId != m_AttackingPlayerId )
			{
				if ( game.GameModifiers.Variation == EVariation.VsAI )
				{
					if ( game.GameModifiers.GameMode == EGameMode.Commanders )
					{
						Add(new FeedbackFTUELesson( FTUE.EFTUEIds.EnergyBonus ));
					}
				}
			}
		}

		/// <summary>
		/// Wraps the peg drop in its own feedback, using the cell colour computed in the
		/// constructor.
		/// </summary>
		private IFeedback _GetDropPegAnim( UICellView cellView, Color newCellColour, UIGridCellAttachment att )
		{
			IFeedback fbDropPeg = new FeedbackPegDrop( cellView, newCellColour, att );
			return fbDropPeg;
		}

		/// <summary>
		/// Takes a pooled object by type name under the peg transform, centres it, makes sure it
		/// carries a FeedbackAnimator, and sets the state name from the type: "hit" gives
		/// HitAnimation, "miss" MissAnimation, "mine" MineAnimation, "shake" ShakeAnimation; any
		/// other type leaves the name empty.
		/// </summary>
		private IFeedback _GetUnityAnim( string hitType, Transform parent, bool forceNew )
		{
			GameObject newObject = ObjectPoolManager.GetPoolObject(hitType, parent, forceNew);
			newObject.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
			
			Animator anim = newObject.GetComponent<Animator> ();
			var feedbackAnim = anim.GetComponent<FeedbackAnimator> ();
			if ( feedbackAnim == null )
			{
				feedbackAnim = anim.gameObject.AddComponent<FeedbackAnimator> ();
			}
			
			string animName = string.Empty;
			switch( hitType )
			{
				case "hit":
					animName = "HitAnimation";
					break;
				case "miss":
					animName = "MissAnimation";
					break;
				case "mine":
					animName = "MineAnimation";
					break;
				case "shake":
					animName = "ShakeAnimation";
					break;
			}
			
			feedbackAnim.SetAnimName( animName );
			return feedbackAnim as IFeedback;
		}
	}
}
