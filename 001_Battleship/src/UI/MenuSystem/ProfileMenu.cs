/*
 * Builds the player profile screen: a header with name, avatar, badge and a facebook login button,
 * four header stats, two tables of lifetime totals, and a table comparing Classic and Commanders
 * mode stats side by side. Show opens the menu, logs an analytics event and subscribes
 * _OnLoginChanged to the facebook login event, and Hide removes that handler before closing. Setup
 * fills every table from AppController.Instance.User. The header is rebuilt by _UpdateHeaderInfo
 * during Setup, on each login change event and after the button's login or logout.
 */
using Battleship.Data;
using Battleship.GameSparks;
using Battleship.UI.Elements;
using FENLEREN;
using FENLEREN.Debugging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FENLEREN.Analytics;
using Battleship.Facebook;
using System;

namespace Battleship.UI.MenuSystem
{
	public class ProfileMenu : Menu<ProfileMenu> 
	{
        #region Fields (private)
        [Header("Profile Header")]
		[SerializeField]
		private FacebookButton m_FacebookButton;

		[SerializeField]
		private TextMeshProUGUI m_FacebookNameLabel;

		[SerializeField]
		private TextMeshProUGUI m_UsernameLabel;

		[SerializeField]
		private Image m_PlayerAvatar;

		[SerializeField]
		private PlayerBadge m_PlayerBadge;

		[SerializeField]
		private Transform m_HeaderStatsContainer;

		[SerializeField]
		private OverallTable m_OverallStatsTable;


		// General tab
		[SerializeField]
		private PlayerStatsTable m_GamesPlayedTable;

		// Sidekicks tab
		[SerializeField]
		private PlayerStatsTable m_GamesWonTable;
		#endregion
		#region Methods (public)
		#region Singleton interface for menu navigation

		public ProfileMenu()
        {
        }

		/// <summary>
		/// Subscribes through the singleton Instance, so the handler stays attached until Hide
		/// removes the same delegate.
		/// </summary>
		public static new void Show() 
		{
            Open(overrideAnimation: MenuAnimator.EAnimation.NoOverride, startDisabled: false);

			AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("ProfileEnter"));
			AppController.Instance.facebook.OnFBLoginChanged += Instance._OnLoginChanged;
		}

		#endregion
		#region Init

		/// <summary>
		/// The name argument is only logged. The refresh goes to the ProfileMenu held by
		/// MenuManager, not necessarily to this object.
		/// </summary>
		private void _OnLoginChanged(string name) 
		{
			M.Log("ProfileMenu", "_OnLoginChanged " + name);
			MenuManager.Instance.GetMenu<ProfileMenu>()._UpdateHeaderInfo();
		}

		/// <summary>
		/// The header comes first, then the header stats, then the tables. Every numeric stat goes
		/// through _HandleUnitializedStats, so an unrecorded stat shows as 0.
		/// </summary>
		protected override void Setup()
		{
			var hasConsent = GDPRController.Instance.userConsent;
			var isFBReady  = AppController.Instance.facebook.IsInitialized && AppController.Instance.facebook.IsLoggedIn;

			_UpdateHeaderInfo();

			var currentUser = AppController.Instance.User;

			// Indices 0 to 3 select children of m_HeaderStatsContainer, so it needs at least four
			// children. Suffixes are appended after conversion, so an unrecorded streak reads "0
			// Hits". FastestGame uses the lowest value rather than the highest.
			_SetHeaderStat(0, Utils.GetTranslation("Profile/Text7", false),  _HandleUnitializedStats(currentUser.GetStatHighest(UserStats.EUserStat.BestHitStreak)) + " Hits");
			_SetHeaderStat(1, Utils.GetTranslation("Profile/Text6", false),  _HandleUnitializedStats(currentUser.GetStatHighest(UserStats.EUserStat.BestScore)));
			_SetHeaderStat(2, Utils.GetTranslation("Profile/Text10", false), _HandleUnitializedStats(currentUser.GetStatHighest(UserStats.EUserStat.BestAccuracy)) + "%");
			_SetHeaderStat(3, Utils.GetTranslation("Profile/Text13", false), _HandleUnitializedStats(currentUser.GetStatLowest(UserStats.EUserStat.FastestGame)) + " Turns");

			// General tab
			m_GamesPlayedTable.AddEntry(false, ResourceManager.LoadProfileTexture("IconVs"),      Utils.GetTranslation("Profile/Text14", false), _HandleUnitializedStats(currentUser.GetStatTotal(UserStats.EUserStat.GamesPlayed)));
			m_GamesPlayedTable.AddEntry(false, ResourceManager.LoadProfileTexture("IconVictory"), Utils.GetTranslation("Profile/Text15", false), _HandleUnitializedStats(currentUser.GetStatTotal(UserStats.EUserStat.GamesWon)));
			m_GamesPlayedTable.AddEntry(false, ResourceManager.LoadProfileTexture("IconMedal"),   Utils.GetTranslation("Profile/Text4", false),  _HandleUnitializedStats(currentUser.stars));
			m_GamesPlayedTable.AddEntry(false, ResourceManager.LoadProfileTexture("IconCheck"),   Utils.GetTranslation("Profile/Text3", false),  _HandleUnitializedStats(currentUser.GetStatTotal(UserStats.EUserStat.MissionsCompleted)));

			// Sidekicks tab
			m_GamesWonTable.AddEntry(false, ResourceManager.LoadResource<Sprite>("PegRed", "Textures/GridAttachments/"),    Utils.GetTranslation("Profile/Text8", false),  _HandleUnitializedStats(currentUser.GetStatTotal(UserStats.EUserStat.TotalHits)));
			m_GamesWonTable.AddEntry(false, ResourceManager.LoadResource<Sprite>("PegWhite", "Textures/GridAttachments/"),  Utils.GetTranslation("Profile/Text9", false),  _HandleUnitializedStats(currentUser.GetStatTotal(UserStats.EUserStat.TotalMisses)));
			m_GamesWonTable.AddEntry(false, ResourceManager.LoadProfileTexture("IconShip"),                                 Utils.GetTranslation("Profile/Text12", false), _HandleUnitializedStats(currentUser.GetStatTotal(UserStats.EUserStat.TotalShipsDestroyed)));

			// Takes the key of the entry with the most GamesPlayed and uppercases it.
			var commanderKey = AppController.Instance.User.GetKeyForHighest(UserStats.EUserStat.GamesPlayed).ToUpper();
			// An empty key falls back to "ENG" both for the thumbnail name ("ENG_THUMB") and for
			// the translation key "General/Commander/ENG".
			m_GamesWonTable.AddEntry(false, ResourceManager.LoadCommanderTexture((string.IsNullOrEmpty(commanderKey) ? "ENG" : commanderKey) + "_THUMB"), Utils.GetTranslation("Profile/Text5", false),  Utils.GetTranslation("General/Commander/" + (string.IsNullOrEmpty(commanderKey) ? "ENG" : commanderKey), false));

			// The first row is a header row (true): Classic on the left, "VS" in the middle,
			// Commanders on the right. Each later row puts the Classic value, the label and then
			// the Commanders value in that order.
			m_OverallStatsTable.AddEntry(true, Utils.GetTranslation("GameModes/Button/ClassicMode", false), "VS", Utils.GetTranslation("GameModes/Button/CommandersMode", false));
			m_OverallStatsTable.AddEntry(false, _HandleUnitializedStats((currentUser.GetStats(EGameMode.Classic).GetHighest(UserStats.EUserStat.BestScore))), Utils.GetTranslation("Profile/Text6", false), _HandleUnitializedStats((currentUser.GetStats(EGameMode.Commanders).GetHighest(UserStats.EUserStat.BestScore))));
			m_OverallStatsTable.AddEntry(false, _HandleUnitializedStats((currentUser.GetStats(EGameMode.Classic).GetTotal(UserStats.EUserStat.GamesPlayed))), Utils.GetTranslation("Profile/Text14", false), _HandleUnitializedStats((currentUser.GetStats(EGameMode.Commanders).GetTotal(UserStats.EUserStat.GamesPlayed))));
			m_OverallStatsTable.AddEntry(false, _HandleUnitializedStats((currentUser.GetStats(EGameMode.Classic).GetTotal(UserStats.EUserStat.GamesWon))), Utils.GetTranslation("Profile/Text15", false), _HandleUnitializedStats((currentUser.GetStats(EGameMode.Commanders).GetTotal(UserStats.EUserStat.GamesWon))));
			m_OverallStatsTable.AddEntry(false, _HandleUnitializedStats((currentUser.GetStats(EGameMode.Classic).GetTotal(UserStats.EUserStat.TotalHits))), Utils.GetTranslation("Profile/Text8", false), _HandleUnitializedStats((currentUser.GetStats(EGameMode.Commanders).GetTotal(UserStats.EUserStat.TotalHits))));
			m_OverallStatsTable.AddEntry(false, _HandleUnitializedStats((currentUser.GetStats(EGameMode.Classic).GetTotal(UserStats.EUserStat.TotalMisses))), Utils.GetTranslation("Profile/Text9", false), _HandleUnitializedStats((currentUser.GetStats(EGameMode.Commanders).GetTotal(UserStats.EUserStat.TotalMisses))));
			m_OverallStatsTable.AddEntry(false, _HandleUnitializedStats((currentUser.GetStats(EGameMode.Classic).GetHighest(UserStats.EUserStat.BestAccuracy))), Utils.GetTranslation("Profile/Text10", false), _HandleUnitializedStats((currentUser.GetStats(EGameMode.Commanders).GetHighest(UserStats.EUserStat.BestAccuracy))));
			m_OverallStatsTable.AddEntry(false, _HandleUnitializedStats((currentUser.GetStats(EGameMode.Classic).GetTotal(UserStats.EUserStat.TotalShipsDestroyed))), Utils.GetTranslation("Profile/Text12", false), _HandleUnitializedStats((currentUser.GetStats(EGameMode.Commanders).GetTotal(UserStats.EUserStat.TotalShipsDestroyed))));
		}

		/// <summary>
		/// -1 marks a stat that was never recorded. For example, -1 becomes "0" and 12 becomes
		/// "12". Any other value, including other negatives, is printed as is.
		/// </summary>
		private string _HandleUnitializedStats(int value)
		{
			return value != -1 ? value.ToString() : "0";
		}

		/// <summary>
		/// The display name and the user's picture are used only when consent is given and facebook
		/// is initialized and logged in. Otherwise the header shows the user name and the default
		/// "IconAvatar" sprite.
		/// </summary>
		private void _UpdateHeaderInfo()
		{
			var hasConsent = GDPRController.Instance.userConsent;
			var isFBReady  = AppController.Instance.facebook.IsInitialized && AppController.Instance.facebook.IsLoggedIn;

			M.Log("ProfileMenu", "_UpdateHeaderInfo " + isFBReady);
            
			// Without consent the button is hidden, but its login state is still updated on the
			// next line.
			m_FacebookButton.gameObject.SetActive(hasConsent);
			m_FacebookButton.SetLoginState(isFBReady);

			m_PlayerBadge.Init(AppController.Instance.User);

			var playerName = Utils.StandardizeFBDisplayName(hasConsent && isFBReady ? GameSparksService.Instance.playerDisplayName : GameSparksService.Instance.playerUserName);
			m_FacebookNameLabel.text = playerName;

			// The user name label shows only in the logged-in case, under the display name. In the
			// other case the user name already fills m_FacebookNameLabel.
			m_UsernameLabel.gameObject.SetActive(hasConsent && isFBReady);
			m_UsernameLabel.text = GameSparksService.Instance.playerUserName;

			m_PlayerAvatar.sprite = hasConsent && isFBReady ? AppController.Instance.User.picture : ResourceManager.LoadProfileTexture("IconAvatar");
		}

		/// <summary>
		/// Takes the child at index, treats its first TextMeshProUGUI, in hierarchy order, as the
		/// label and the second as the value. The child needs at least two.
		/// </summary>
		private void _SetHeaderStat(int index, string label, string value)
		{
			var labelContainer = m_HeaderStatsContainer.GetChild(index);
			var labels = labelContainer.GetComponentsInChildren<TextMeshProUGUI>();

			// HACK: Wrap each label's single space to a newline
			var processedLabel = Utils.Join(label.Split(' '), "\n");
			labels[0].richText = true;
			labels[0].text = processedLabel;
			labels[1].text = value;
		}

		#endregion
		#endregion

		#region UI button handlers
		/// <summary>
		/// Removes the handler added in Show before the menu closes.
		/// </summary>
		public static new void Hide() 
		{
			AppController.Instance.facebook.OnFBLoginChanged -= Instance._OnLoginChanged;
            Close();
		}

		/// <summary>
		/// Does nothing until facebook is initialized. If not logged in, it logs in; otherwise it
		/// logs out.
		/// </summary>
		public void OnFacebookButtonClicked()
		{
			var facebook = AppController.Instance.facebook;
			if (facebook.IsInitialized)
			{
				if (!facebook.IsLoggedIn)
				{
					// The button stays disabled until a callback runs. Both success and failure
					// re-enable it, and only success refreshes the header.
					m_FacebookButton.Button.interactable = false;
					facebook.Login(() =>
					{
						_UpdateHeaderInfo();
						m_FacebookButton.Button.interactable = true;
					},() =>
					{
						m_FacebookButton.Button.interactable = true;
					});
				}
				else
				{
					facebook.Logout();
					// Logout refreshes the header immediately, with no callback.
					_UpdateHeaderInfo();
				}
			}
		}
		#endregion
	}
}
