/*
 * Plays the coin toss that opens a match. The overlay is shown, then a nested queue instantiates a
 * coin prefab under the main camera with both commanders' coin faces. It fades in the coin's
 * background, plays all of the coin's animators together, and finally starts the first turn for
 * the game's current player. Gameplay input is off from the coin queue's start to its end, when
 * the coin object is destroyed.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Feedback;
using Battleship.Audio;
using Battleship.UI.MenuSystem;
using Battleship.View;
using FENLEREN;

namespace Battleship
{
	public class FeedbackCoinToss : FeedbackQueue
	{
		private Game m_Game;
		
		public FeedbackCoinToss( Game game )
		{
			m_Game = game;

			MenuManager.Instance.AnimationsOverlay.SetVisible(true);
			
			// The current player at construction is treated as the player who moves first.
			Add(new FeedbackCoinAnim( m_Game, m_Game.GetCurrentPlayer() ));

		}

		private class FeedbackCoinAnim : FeedbackQueue
		{
			private GamePlayer m_FirstPlayer;
			private Game m_Game;
			
			private GameObject m_CoinObject;
			
			public FeedbackCoinAnim( Game game, GamePlayer firstPlayer ) 
			{
				m_FirstPlayer = firstPlayer;	
				m_Game = game;
				
				// Here is where we will load the appropriate faces by loading the players commander
				GamePlayer currentOpponent = m_Game.GetOpponentForPlayer(m_FirstPlayer.playerId);
				GameObject prefab = Resources.Load("Animation/CoinToss") as GameObject;
				
				m_CoinObject = Object.Instantiate(prefab, Camera.main.transform);
				CoinTossObject coinTossObject = m_CoinObject.GetComponent<CoinTossObject>();
				
				Sprite currentSprite = _GetPlayerCoinSprite(m_FirstPlayer.commanderId);
				Sprite opponentSprite = _GetPlayerCoinSprite(currentOpponent.commanderId);
				
				// True when the local player moves first; passed with both sprites to tell the
				// coin object which side the local player is on.
				bool playerResult = (m_Game.GetLocalPlayer() == m_FirstPlayer);
				coinTossObject.LoadFaces(currentSprite,opponentSprite,playerResult);
				// Faces stay hidden until the background fade ends and turns them on.
				coinTossObject.ToggleFaces(false);

				FeedbackAnimator[] feedbackAnimators = m_CoinObject.GetComponentsInChildren<FeedbackAnimator>();
				FeedbackList coinAnim = new FeedbackList();
				
				// Every animator in the coin hierarchy goes into one FeedbackList, so they start
				// together and the list ends only when all have finished; none return to the pool,
				// and only the animator on the root object is flagged as last.
				foreach (FeedbackAnimator animator in feedbackAnimators)
				{	
					bool isLast = animator.gameObject == m_CoinObject;
					animator.SetReturnToPool (false, isLast);
					coinAnim.Add(animator);
				}
				
				Add(new FeedbackCoinBGFade(coinTossObject, 0f, 0.5f));
				Add(coinAnim);
				Add(new FeedbackStartTurn(game,firstPlayer, false));
			}
			
			private Sprite _GetPlayerCoinSprite(string commanderId)
			{
				string upperString = commanderId.ToUpper();
				// The sprite path is built from the upper-cased commander id, so "abc" gives
				// Textures/Coins/ABC_Coin; Resources.Load returns null when no such sprite exists.
				Sprite returnValue = Resources.Load<Sprite>("Textures/Coins/" + upperString + "_Coin");
				
				return returnValue;
			}
			
			
			/// <summary>
			/// Re-enables the input turned off in OnStart and destroys the instantiated coin.
			/// </summary>
			public override void OnEnd()
			{
				MenuManager.Instance.GetMenu<GameplayMenu>().ToggleInput( true );
				Object.Destroy(m_CoinObject);
			}

			public override void OnStart()
			{
				MenuManager.Instance.GetMenu<GameplayMenu>().ToggleInput( false );
				base.OnStart();

				AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundCoinToss, true);
			}
		}
		
		/// <summary>
		/// Tweens the alpha of the coin background's shared material from startVal to finalVal over
		/// 0.5 s, keeping the RGB read at construction; because the material is shared, every
		/// renderer using it changes too.
		/// </summary>
		private class FeedbackCoinBGFade : IFeedback
		{
			private MeshRenderer m_MeshRend;
			private bool m_Finished;
			
			private float m_StartVal;
			private float m_FinalVal;

			private Color m_Color;
			
			private CoinTossObject m_CTO;
			
			public FeedbackCoinBGFade(CoinTossObject coinObject, float startVal, float finalVal) 
			{
				m_CTO = coinObject;
				m_MeshRend = coinObject.bgRend;
				m_Color = m_MeshRend.sharedMaterial.color;
				
				m_Finished = false;
				m_StartVal = startVal;
				m_FinalVal = finalVal;
			}
			
			public bool IsFinished()
			{
				return m_Finished;
			}
			
			public void OnEnd()
			{
			    // Faces are shown only when the fade ends on a visible background (finalVal above
			    // zero).
			    m_CTO.ToggleFaces(m_FinalVal > 0f);
			}
			
			public void OnStart()
			{
				m_Color.a = m_StartVal;
				m_MeshRend.sharedMaterial.color = m_Color;
				
				LeanTween.value(m_MeshRend.gameObject,m_StartVal,m_FinalVal,0.5f)
				.setOnUpdate(_OnUpdate)
				.setOnComplete(_EndAnim);
			}
			
			/// <summary>
			/// The argument is the tweened alpha, not a time step.
			/// </summary>
			private void _OnUpdate( float dt )
			{
				m_Color.a = dt;
				m_MeshRend.sharedMaterial.color = m_Color;
			}
			
			private void _EndAnim()
			{
				m_Finished = true;
			}
			
			public void OnUpdate() {}
		}
	}
}
