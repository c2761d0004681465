/*
 * Shows the end-of-game results for the local player and the opponent from the Game carried in
 * ResultsArgs. Setup fills both player panels and the turn count, builds one row label per
 * EResultStats value and initialises both PlayerResults. It then makes every collected label
 * transparent. FadeLabels later tweens them to opaque, and CheckWinner marks the winner.
 * OnContinueClicked destroys the built rows and passes the same args on to RewardsMenu.
 */
using Battleship.Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Battleship.Audio;

using Battleship.UI.Elements;

namespace Battleship.UI.MenuSystem
{
	public class ResultsMenu : Menu<ResultsMenu> 
	{
        #region Fields (private)
        [Header("ResultsMenu specific")]
		[SerializeField]
		private TextMeshProUGUI m_TurnsLabel;

		[SerializeField]
		private PlayerPanel m_PlayerPanel;

		[SerializeField]
		private PlayerPanel m_OpponentPanel;

		[SerializeField]
		private PlayerResults m_PlayerResults;

		[SerializeField]
		private PlayerResults m_OpponentResults;

		[SerializeField]
		private Transform m_ResultsLabelContainer;

		[SerializeField]
		private Transform m_TableEntryPrefab;

		private ResultsArgs m_ResultsArgs;
		private Game m_Game;
		private GamePlayer m_Player;
		private GamePlayer m_Opponent;
		private List<TextMeshProUGUI> m_AllLabels;
		#endregion
		#region Methods (public)
		#region Singleton interface for menu navigation

        public ResultsMenu()
        {
        }

		public static new void Show(ResultsArgs args) 
		{
            Open(args: args, overrideAnimation: MenuAnimator.EAnimation.NoOverride, startDisabled: false);
		}

		public void PlaySoundEffect()
		{
			Audio.AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundCommandersBannerSlidingDown);
		}
		#endregion
		#region Init
		protected override void Setup()
		{
			// Show must be given a ResultsArgs, or the cast yields null and the next line fails.
			m_ResultsArgs = m_BaseArgs as ResultsArgs;

			m_Game = m_ResultsArgs.game;
			m_Player = m_Game.GetLocalPlayer();
			m_Opponent = m_Game.GetOpponentForPlayer(m_Player.playerId);

			m_PlayerPanel.SetPlayerInfo(m_Player.User);

			// A null OpponentInfo is treated as an AI opponent, so only its commander is shown.
			if (m_Game.OpponentInfo != null)
			{
				var opponentInfo = m_Game.OpponentInfo;
				m_OpponentPanel.SetPlayerInfo(opponentInfo.DisplayName, opponentInfo.Rank, m_Opponent.commanderId);
			}
			else
			{
				m_OpponentPanel.SetAIInfo(m_Opponent.commanderId);
			}

			// Puts the turn count on a second line at 1.5 times the label's font size. For
			// example, fontSize 40 gives "<size=60>".
			m_TurnsLabel.text = string.Format(Utils.GetTranslation("Results/Text/Turns", false) + "\n<size={0}>{1}</size>", m_TurnsLabel.fontSize * 1.5f, m_ResultsArgs.game.currentTurn);

			// Walks enum values 0 to 6 in order and skips None. Score gets a blank half-height
			// spacer row before it, a larger maximum font size of 60 and a row 1.5 times taller.
			for (int i = 0; i < 7; i++)
			{
				EResultStats resultStat = (EResultStats)i;
				if (resultStat == EResultStats.Score)
				{
					_InsertEntry(entryScaleWeight: 0.5f);
					_InsertEntry(Utils.GetTranslation("Results/Text/" + resultStat, false), 60.0f, 1.5f);
				}
				else if (resultStat != EResultStats.None)
				{
					_InsertEntry(Utils.GetTranslation("Results/Text/" + resultStat, false));
				}
			}

			m_PlayerResults.Init(m_Game, m_Player);
			m_OpponentResults.Init(m_Game, m_Opponent);

			// Labels are gathered after the rows are inserted, so the new rows are included. All
			// are set to white with alpha 0, ready for FadeLabels.
			m_AllLabels = new List<TextMeshProUGUI>();
			m_AllLabels.Add(m_TurnsLabel);
			m_AllLabels.AddRange(m_ResultsLabelContainer.GetComponentsInChildren<TextMeshProUGUI>());
			m_AllLabels.AddRange(m_PlayerResults.GetComponentsInChildren<TextMeshProUGUI>());
			m_AllLabels.AddRange(m_OpponentResults.GetComponentsInChildren<TextMeshProUGUI>());
			foreach (TextMeshProUGUI label in m_AllLabels)
			{
				label.color = new Color(1,1,1,0);
			}
		}

		public void CheckWinner ()
		{
			m_PlayerResults.FlagWinner();
			m_OpponentResults.FlagWinner();
		}

		/// <summary>
		/// Tweens alpha from 0 to 1 over one second on this GameObject, applying the value to every
		/// collected label on each update.
		/// </summary>
		public void FadeLabels ()
		{
			TextMeshProUGUI[] labels = m_AllLabels.ToArray();
			int length = labels.Length;
			LeanTween.value(gameObject, 0, 1, 1.0f).setOnUpdate((float val) => 
			{
				for (int i = 0; i < length; i++)
				{
					labels[i].color = new Color(1,1,1,val);
				}
			});
		}

		/// <summary>
		/// The prefab needs a TextMeshProUGUI child and a LayoutElement. preferredHeight is
		/// multiplied by entryScaleWeight, so 0.5 halves the row.
		/// </summary>
		private Transform _InsertEntry(string entryText = "", float fontMaxSize = 42.0f, float entryScaleWeight = 1.0f)
		{
			Transform resultEntryContainer = Instantiate(m_TableEntryPrefab, m_ResultsLabelContainer);
			TextMeshProUGUI resultLabel = resultEntryContainer.GetComponentInChildren<TextMeshProUGUI>();
			resultLabel.text = entryText;
			resultLabel.fontSizeMax = fontMaxSize;
			resultLabel.color = new Color(1,1,1,0);
			LayoutElement le = resultEntryContainer.GetComponent<LayoutElement>();
			le.preferredHeight *= entryScaleWeight;
			return resultEntryContainer;
		}

		#endregion
		#endregion
		#region UI button handlers
		public static new void Hide()
		{
            Close();
		}

		/// <summary>
		/// Back presses are ignored; the screen is left through OnContinueClicked.
		/// </summary>
		public override void OnBackPressed() { }

		/// <summary>
		/// Destroys every row added by _InsertEntry, so a later Setup does not stack new rows on
		/// top of old ones.
		/// </summary>
		private void _Cleanup()
		{
			m_PlayerResults.Cleanup();
			m_OpponentResults.Cleanup();
			foreach (Transform label in m_ResultsLabelContainer)
			{
				Destroy(label.gameObject);
			}
		}
        private void Update()
        {

        }
        /// <summary>
        /// Cleans up before opening RewardsMenu with the same ResultsArgs.
        /// </summary>
        public void OnContinueClicked()
		{
			AudioSystem.Instance.FadeMusicToValue(0.25f, 0.5f);
			_Cleanup();
			RewardsMenu.Show(m_ResultsArgs);
		}
		#endregion
	}
}
