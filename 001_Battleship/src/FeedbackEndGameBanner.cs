/*
 * Shows the end-of-game banner. The banner is instantiated under the animations overlay at
 * construction. On start it scales in, plays the victory or draw sound, and brings the frontend
 * music back timed to that sound. It reports finished a fixed time after the scale-in, and input
 * is off from start to end.
 */
using Battleship.UI;
using Battleship.UI.MenuSystem;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Feedback;
using UnityEngine;
using FENLEREN;
using UnityEngine.UI;
using Battleship.Audio;

namespace Battleship
{
    public class FeedbackEndGameBanner : IFeedback
    {
        private EndGameBanner m_EndGameBanner;

        private bool m_PlayerWin;
        private float m_MusicStartVol;
        
        private bool m_Finished = false;
        
        public FeedbackEndGameBanner(  bool playerWin )
        {
            m_PlayerWin = playerWin;
			Transform parent = MenuManager.Instance.AnimationsOverlay.transform;
			m_EndGameBanner = Object.Instantiate( MenuManager.Instance.EndGameBannerPrefab, parent );
            m_EndGameBanner.Init( playerWin );
        }

        public EndGameBanner EndGameBanner
        {
            get
            {
                return m_EndGameBanner;
            }
        }
        
        public bool IsFinished()
        {
            return m_Finished;
        }
        public void OnEnd()
        {
            MenuManager.Instance.GetMenu<GameplayMenu>().ToggleInput( true );
        }

        public void OnStart()
        {   
            MenuManager.Instance.AnimationsOverlay.SetVisible(true);
            MenuManager.Instance.GetMenu<GameplayMenu>().ToggleInput( false );

			m_EndGameBanner.Banner.transform.localScale = Vector3.zero;
            m_EndGameBanner.gameObject.SetActive(true);

			// A player who did not win hears the draw sound; only a win plays the victory sound.
			EAudioFile audioFile = m_PlayerWin ? EAudioFile.SoundPlayerVictory : EAudioFile.SoundPlayerDraw;
			AudioClip audioClip = FENLEREN.Singleton<AudioSystem>.Instance.PlayAudioFile( audioFile, false );
			
			_EnterBanner( audioClip );
		}

		/// <summary>
		/// Timeline after the 0.5 s ease-out scale: frontend music starts at clip length minus 1 s
		/// and fades to full over 1 s, so it is at full volume as the sound ends; for example, a 4
		/// s clip starts the music 3 s after the scale ends. Finished is set 2.5 s after the scale
		/// ends, 3 s after OnStart.
		/// </summary>
		private void _EnterBanner( AudioClip audioClip )
		{
			float musicFadeDuration = 1f;

			float animationTime = 0.5f;
			float waitTime = 2.5f;
			LeanTween.value( m_EndGameBanner.gameObject, 0f, 1f, animationTime ).setOnUpdate( ( float dt ) =>
			{
				m_EndGameBanner.Banner.transform.localScale = Vector3.one * dt;
			} )
			.setEaseOutCirc()
			.setOnComplete( ( ) => 
			{
				LeanTween.delayedCall( audioClip.length - musicFadeDuration, () => 
				{
					FENLEREN.Singleton<AudioSystem>.Instance.PlayMusic( EAudioFile.MusicFrontend, true );
					
					FENLEREN.Singleton<AudioSystem>.Instance.FadeMusicToValue( 1.0f, musicFadeDuration );
				});
				
				LeanTween.delayedCall( waitTime , () => 
				{
					m_Finished = true;
				});
			} );

		}
		
		public void OnUpdate() {}
    }
}
