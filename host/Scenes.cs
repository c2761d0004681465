// The game's two scenes, as the engine player loaded them, and the scene values that blank placeholders
// cannot give (by class and field). The host and the tests start the game through Start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Battleship;
using Battleship.GameSparks;
using Battleship.UI;
using Battleship.UI.MenuSystem;
using Battleship.UI.VFX;
using FENLEREN.Core;
using FENLEREN.GDPR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Host
{
    public static class Scenes
    {
        /// Scene values: what the scenes and prefabs gave each class, set when a component is added.
        static readonly List<(Type type, Action<Component> set)> s_SceneValues = new List<(Type, Action<Component>)>
        {
            (typeof(SplashScreen), c =>
            {
                _Set(c, "m_Splashes", _Array(_Field(c.GetType(), "m_Splashes").FieldType, 1, (e, i) => _Set(e, "name", "Splash")));
                _Set(c, "m_SplashIdleTime", 0.5f);
                _Set(c, "m_SplashTransitionTime", 0.25f);
            }),
            (typeof(Keypad), c => _Set(c, "m_KeysContainer", _Children(_Child<GridLayoutGroup>(c, "KeysContainer"), typeof(Button),
                "Key1", "Key2", "Key3", "Key4", "Key5", "Key6", "Key7", "Key8", "Key9", "KeyNone", "Key0", "KeyDelete"))),
            (typeof(ParentNeededPopup), c =>
            {
                var options = _Child<RectTransform>(c, "OptionButtonsContainer");
                _Set(c, "m_OptionButtonsContainer", options);
                _Set(c, "m_CorrectOptionLabel", _Child<TextMeshProUGUI>(_Child<Button>(options, "Answer1"), "Label"));
                _Set(c, "m_IncorrectOptionLabel", _Child<TextMeshProUGUI>(_Child<Button>(options, "Answer2"), "Label"));
            }),
            (typeof(GDPRPopupController), c => _Set(c, "ParentalConsentPopup", Resources.Load<ParentalConsentPopup>("ParentalConsentPopup"))),
            (typeof(MenuManager), c =>
            {
                _Set(c, "EnjoyingAppPopup", Resources.Load<EnjoyingAppPopup>("EnjoyingAppPopup"));
                _Set(c, "RateAppPopup", Resources.Load<RateAppPopup>("RateAppPopup"));
                _Set(c, "FeedbackPopup", Resources.Load<FeedbackPopup>("FeedbackPopup"));
                _Set(c, "m_TransitionDuration", 0.25f);
            }),
            (typeof(GDPRController), c => _Set(c, "m_Credentials", _Array(_Field(c.GetType(), "m_Credentials").FieldType, 2, (e, i) => _Set(e, "name", i == 0 ? "device" : "gdpr")))),
            (typeof(ObjectPoolManager), c => _Set(c, "m_Pairs", _Array(typeof(ObjectPoolPair[]), 3, (e, i) =>
            {
                string id = new[] { "hit", "miss", "mine" }[i];
                _Set(e, "id", id);
                _Set(e, "prefab", Resources.Load<GameObject>("Pool/" + id));
            }))),
            // The settings' volume sliders, wired to OnVolumeChanged as the scene wired them.
            (typeof(SettingsMenu), c =>
            {
                foreach (string name in new[] { "MusicVolumeSlider", "SfxVolumeSlider" })
                {
                    Slider slider = _Child<Slider>(c, name);
                    slider.onValueChanged.AddPersistentListener(c, "OnVolumeChanged");
                    _Set(c, "m_" + name, slider);
                }
                _Button(c, "m_RestorePurchasesButton", "RestorePurchases");
            }),
            (typeof(ProfileMenu), c =>
            {
                var header = _Child<RectTransform>(c, "HeaderStatsContainer");
                for (int i = 0; i < 4; i++)
                    _Children(_Child<RectTransform>(header, "HeaderStat" + i), typeof(TextMeshProUGUI), "Label", "Value");
                _Set(c, "m_HeaderStatsContainer", header);
                _Button(c, "m_FacebookButton", "OnFacebookButtonClicked");
            }),
            (typeof(OverallTableEntry), c => _Children(c, typeof(TextMeshProUGUI), "Classic", "Stat", "Commanders")),
            (typeof(PlayerStatsTableEntry), c =>
            {
                _Set(c, "m_EntryIcon", _Child<Image>(c, "Icon"));
                _Children(c, typeof(TextMeshProUGUI), "Stat", "Value");
            }),
            (typeof(ShopMenu), c =>
            {
                // Tabs (a button with its label, and the panel that holds the tab's list and details).
                var tabs = _Child<ShopTabControl>(c, "ShopTabControl");
                var panels = new Dictionary<string, GameObject>();
                _Set(tabs, "entries", new[] { "Deals", "Commanders", "Arenas" }.Select(name =>
                {
                    var entry = new ShopTabControlEntry();
                    _Set(entry, "m_TabButton", _Child<TextMeshProUGUI>(_Child<Button>(tabs, name + "Tab"), "Label").transform.parent.GetComponent<Button>());
                    _Set(entry, "m_PanelTransform", panels[name] = _Child<Transform>(c, name + "Panel").gameObject);
                    _Set(entry, "m_TabType", Enum.Parse<ShopTabControlEntry.Type>(name));
                    return entry;
                }).ToList());
                _Set(c, "m_ShopTabControl", tabs);
                var deals = new BestDealsShopPanel();
                _Set(deals, "m_BestDealsShopEntryContainer", _Child<BestDealsShopEntryContainer>(panels["Deals"].transform, "BestDealsShopEntryContainer"));
                _Set(deals, "m_BestDealsShopEntryDetails", _Child<BestDealsShopEntryDetails>(panels["Deals"].transform, "BestDealsShopEntryDetails"));
                _Set(c, "m_BestDealsShopPanel", deals);
                _Set(c, "m_FeaturedDealEntry", _Child<BestDealsShopEntry>(panels["Deals"].transform, "FeaturedDealEntry"));
                var commanders = new CommanderShopPanel();
                _Set(commanders, "m_CommanderShopEntryContainer", _Child<CommanderShopEntryContainer>(panels["Commanders"].transform, "CommanderShopEntryContainer"));
                _Set(commanders, "m_CommanderShopEntryDetails", _Child<CommanderShopEntryDetails>(panels["Commanders"].transform, "CommanderShopEntryDetails"));
                _Set(c, "m_CommanderShopPanel", commanders);
                var arenas = new ArenaShopPanel();
                _Set(arenas, "m_ArenaShopEntryContainer", _Child<ArenaShopEntryContainer>(panels["Arenas"].transform, "ArenaShopEntryContainer"));
                _Set(arenas, "m_ArenaShopEntryDetails", _Child<ArenaShopEntryDetails>(panels["Arenas"].transform, "ArenaShopEntryDetails"));
                _Set(c, "m_ArenaShopPanel", arenas);
            }),
            (typeof(BestDealsShopEntryContainer), c =>
            {
                // The Packs and Bundles sub-tabs show their own scroll view.
                var tabs = _Child<DealsTabControl>(c, "DealsTabControl");
                _Set(tabs, "entries", new[] { "Packs", "Bundles" }.Select(name =>
                {
                    var entry = new DealsTabControlEntry();
                    var view = _Child<ScrollRect>(c, name.TrimEnd('s') + "ScrollView");
                    _Set(c, "m_" + name.TrimEnd('s') + "ScrollView", view);
                    _Set(entry, "m_TabButton", _Child<TextMeshProUGUI>(_Child<Button>(tabs, name + "Tab"), "Label").transform.parent.GetComponent<Button>());
                    _Set(entry, "m_PanelTransform", view.gameObject);
                    _Set(entry, "m_TabType", Enum.Parse<DealsTabControlEntry.Type>(name));
                    return entry;
                }).ToList());
                _Set(c, "m_DealsTabControl", tabs);
            }),
            (typeof(BestDealsShopEntryDetails), c =>
            {
                // Bundle details: two grid previews; pack details: two commander-arena pairs and three grid previews.
                Func<string, Battleship.UI.Elements.GridPreview> grid = name => _Child<Image>(c, name).gameObject.AddComponent<Battleship.UI.Elements.GridPreview>();
                var bundle = new BundleDetails();
                _Set(bundle, "m_GridPreviews", new[] { grid("BundleGrid0"), grid("BundleGrid1") });
                _Set(c, "m_BundleDetails", bundle);
                var pack = new PackDetails();
                // Each kind's discount badge sits in the container that kind shows.
                foreach (var (details, name) in new object[] { bundle, pack, new FeaturedDetails() }.Select(d => (d, d.GetType().Name)))
                {
                    var container = _Child<Transform>(c, name.Replace("Details", "Container"));
                    _Set(details, "m_Container", container);
                    _Set(details, "m_DiscountLabel", _Child<TextMeshProUGUI>(_Child<Transform>(container, "Badge"), "DiscountLabel"));
                    _Set(c, "m_" + name, details);
                }
                _Set(pack, "m_GridPreviews", new[] { grid("PackGrid0"), grid("PackGrid1"), grid("PackGrid2") });
                _Set(pack, "m_BundleInfo", Enumerable.Range(0, 2).Select(i =>
                {
                    var info = new BundleInfo();
                    _Set(info, "m_CommanderAvatar", _Child<Image>(c, "PackCommander" + i));
                    _Set(info, "m_ArenaBg", _Child<Image>(c, "PackArena" + i));
                    return info;
                }).ToArray());
                _Button(c, "m_PurchaseButton", "OnPuchaseButtonPressed", "PriceLabel");
            }),
            // The price label is child 0 of a purchase button.
            (typeof(CommanderShopEntryDetails), c => _Button(c, "m_PurchaseButton", "OnPuchaseButtonPressed", "PriceLabel")),
            (typeof(ArenaShopEntryDetails), c => _Button(c, "m_PurchaseButton", "OnPuchaseButtonPressed", "PriceLabel")),
            (typeof(Battleship.UI.Elements.FleetPreview), c => _Set(c, "m_ShipStyle", ScriptableObject.CreateInstance<Battleship.Style.ShipStyle>())),
            // A badge deep in a panel (the lobby's player panels) lies below the blank-filling depth.
            (typeof(PlayerBadge), c =>
            {
                _Set(c, "m_Stars", new[] { 1, 2, 3, 4, 5 }.Select(i => _Child<Image>(c, "Star" + i)).ToArray());
                _Set(c, "m_RankLabel", _Child<TextMeshProUGUI>(c, "RankLabel"));
                _Set(c, "m_Badge", _Child<Image>(c, "Badge"));
                _Set(c, "m_Avatar", _Child<Image>(c, "Avatar"));
            }),
            // The rating popups, over MainMenu, with their buttons and the labels Awake sets.
            (typeof(EnjoyingAppPopup), c =>
            {
                _Set(c, "DisableMenusUnderneath", false);
                foreach (string name in new[] { "YesButton", "NoButton" })
                {
                    Button button = _Child<Button>(c, name);
                    _Child<TextMeshProUGUI>(button, "Label");
                    _Set(c, "m_" + name, button);
                }
            }),
            (typeof(RateAppPopup), c =>
            {
                _Set(c, "DisableMenusUnderneath", false);
                Button rate = _Child<Button>(c, "RateButton");
                _Child<TextMeshProUGUI>(rate, "Label");
                _Set(c, "m_RateButton", rate);
            }),
            (typeof(FeedbackPopup), c =>
            {
                _Set(c, "DisableMenusUnderneath", false);
                var container = _Child<RectTransform>(c, "FeedbackButtonContainer");
                foreach (int i in new[] { 1, 2, 3, 4, 5, 6 })
                    _Child<TextMeshProUGUI>(_Child<Button>(container, "Feedback" + i), "Label");
                _Set(c, "m_FeedbackButtonContainer", container);
            }),
            // The sound effects whose clip length paces a screen: the rewards screen's mission bars, the end-of-match banner,
            // and the results' banner sound.
            (typeof(Battleship.Audio.AudioSystem), c => _Set(c, "m_SoundEffects", new[] { "SoundMissionBarIncreasing",
                "SoundMissionBarCompleted", "SoundCollectingMedals", "SoundMissionReplacement", "SoundRankBadgeAppearing",
                "SoundRankUpCelebration", "SoundRankBadgeSwitching", "SoundRankNumberChanging", "SoundRankStarAddedToBadge",
                "SoundPlayerVictory", "SoundPlayerDraw", "SoundCommandersBannerSlidingDown" }
                .Select(n => new Battleship.Audio.SAudioFile { Name = Enum.Parse<Battleship.Audio.EAudioFile>(n), Clip = Resources.Load<AudioClip>("Audio/" + n), Volume = 1f }).ToArray())),
            // A match: a grid view's styles, and a screen-wide rect with a 900 px placeholder (more than 35 px a cell).
            (typeof(Battleship.View.UIGridView), c =>
            {
                _Set(c, "m_GridStyle", ScriptableObject.CreateInstance<Battleship.Style.GridStyle>());
                _Set(c, "m_PlayerGridColours", ScriptableObject.CreateInstance<Battleship.Style.PlayerGridColours>());
                _Set(c, "m_OpponentGridColours", ScriptableObject.CreateInstance<Battleship.Style.PlayerGridColours>());
                ((RectTransform)c.transform).sizeDelta = new Vector2(1080, 1920);
                _Placeholder(c, "CurrentGridPlaceholder", 900, 0);
                // A cell's peg: an image with its label child; the ship compartments and the pegs laid on groups of cells.
                var peg = _Prefab<Battleship.View.UIGridCellAttachment>("GenericGridCellAttachment");
                _Child<TextMeshProUGUI>(peg, "Text");
                _Set(c, "m_GenericGridCellAttachmentPrefab", peg.transform);
                _Set(c, "m_GenericGridCellGroupAttachmentPrefab", _Prefab<Battleship.View.UIGridCellGroupAttachment>("GenericGridCellGroupAttachment").transform);
                _Set(c, "m_ShipCompartmentPrefab", _Prefab<Battleship.View.UIPlayerShipCompartmentView>("ShipCompartmentPrefab").transform);
                _Set(c, "m_CellPrefab", _Prefab<Battleship.View.UICellView>("CellPrefab").transform);
            }),
            // A match: each battle grid with its placeholders: 0 attacking, 1 defending, 2 the opponent's fleet revealed.
            (typeof(GameplayMenu), c =>
            {
                foreach (string grid in new[] { "OffenseGrid", "DefenseGrid" })
                {
                    var view = _Child<RectTransform>(c, grid);
                    bool offense = grid == "OffenseGrid";
                    _Placeholder(view, "Attacking", offense ? 900 : 400, offense ? 300 : -650);
                    _Placeholder(view, "Defending", offense ? 400 : 900, offense ? -650 : 300);
                    _Placeholder(view, "Revealed", 900, 300);
                    view.gameObject.AddComponent<Battleship.View.UIGridView>();
                    _Set(c, "m_" + grid + "Transform", view.transform);
                }
                // Views made here, not by blank filling, so that their own parts are filled in.
                _Set(c, "m_PlayerViewTransform", _Child<Battleship.View.UIPlayerView>(c, "PlayerView").transform);
                _Set(c, "m_OpponentViewTransform", _Child<Battleship.View.UIOpponentView>(c, "OpponentView").transform);
                _Set(c, "m_TurnViewTransform", _Child<Battleship.View.UITurnView>(c, "TurnView").transform);
                _Set(c, "m_InterfaceTransform", _Child<Battleship.View.UIPlayerInterface>(c, "Interface").transform);
                _Set(c, "m_FeedbackTransform", _Child<Battleship.View.UIPlayerFeedback>(c, "Feedback").transform);
                // The coin tossed at the start of a match.
                _Prefab<CoinTossObject>("Animation/CoinToss");
                // The match's lessons (FTUE): each a popup that the player dismisses.
                foreach (var id in new[] { "VictoryCondition", "SingleShot", "ChainShot", "EndTurn", "Abilities", "Energy", "UniqueAbility", "EnergyBonus" })
                    _Child<Battleship.FTUE.FTUELesson>(c, id + "Lesson").Id = Enum.Parse<Battleship.FTUE.EFTUEIds>(id);
            }),
            // A match: a cell's parts.
            (typeof(Battleship.View.UICellView), c =>
            {
                _Set(c, "m_CellImage", _Child<Image>(c, "CellImage"));
                _Set(c, "m_Text", _Child<TextMeshProUGUI>(c, "Text"));
            }),
            (typeof(Battleship.View.UIOpponentShipView), c => _Set(c, "m_CellViewPrefab", _Prefab<Battleship.View.UIOpponentShipCellView>("CellViewPrefab").gameObject)),
            (typeof(Battleship.View.Deploy.UIPlayerDeployView), c => _Set(c, "m_ShipSlotPrefab", _Prefab<Battleship.View.Deploy.UIPlayerShipSlot>("ShipSlotPrefab").transform)),
            // A match: a deploy slot's compartment prefab (a slot clone lies below the blank-filling depth).
            (typeof(Battleship.View.Deploy.UIPlayerShipSlot), c => _Set(c, "m_CompartmentPrefab", Resources.Load<Image>("Compartment").transform)),
            // A match: what the deployment hides once the player is ready: the rearrange button, and the ship layer (set by Setup).
            (typeof(FleetDeploymentMenu), c =>
            {
                var rearrange = _Button(c, "m_RearrangeButton", "PerformAutoRearrange");
                _Button(c, "m_ReadyButton", "OnReadyClicked");
                _Set(c, "m_PlayerReadyDisabledComponents", new[] { rearrange.transform, null });
                // The ship slots (hidden in classic) lie beside the grid, not over it.
                var slots = _Child<RectTransform>(c, "PlayerDeployViewContainer");
                slots.anchoredPosition = new Vector2(-700, 0);
                _Set(c, "m_PlayerDeployViewContainer", slots.transform);
                _Set(c, "m_PlayerDeployView", _Child<RectTransform>(slots, "PlayerDeployView").gameObject.AddComponent<Battleship.View.Deploy.UIPlayerDeployView>());
            }),
            // The address the connection watch pings is this machine, never the public one the code names.
            (typeof(ConnectionManager), c =>
            {
                _Set(c, "m_CheckInterval", 5f);
                _Set(c, "m_CheckAddress", "127.0.0.1");
            }),
            // A match: a feedback animation ends through the behaviour on its animator's controller.
            (typeof(Battleship.Feedback.FeedbackAnimator), c => (c.GetComponent<Animator>() ?? c.gameObject.AddComponent<Animator>()).runtimeAnimatorController
                = new RuntimeAnimatorController { Behaviours = { ScriptableObject.CreateInstance<FeedbackAnimBehaviour>() } }),
            // A match: the coin's two faces and their materials; the coin animates itself and ends on entering its state.
            (typeof(CoinTossObject), c =>
            {
                _Set(c, "m_Faces", new[] { _Child<MeshRenderer>(c, "Face0"), _Child<MeshRenderer>(c, "Face1") });
                _Set(c, "m_Materials", new[] { new Material(), new Material() });
                c.gameObject.AddComponent<Battleship.Feedback.FeedbackAnimator>();
                c.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { Behaviours = { ScriptableObject.CreateInstance<CoinAnimBehaviour>() } };
            }),
            // Commanders mode: the action bar: Mine, Sonar, Bomb and the fleet's ability (AbilityButtons with icon, highlight and
            // cost banner), then the plain end-turn button, in the abilities container.
            (typeof(Battleship.View.UIPlayerInterface), c =>
            {
                var container = _Child<RectTransform>(c, "AbilitiesContainer");
                _Set(c, "m_AbilitiesContainer", container);
                _Set(c, "m_ActionButtons", Enumerable.Range(0, 5).Select(i =>
                {
                    if (i == 4)
                    {
                        var endTurn = _Child<Button>(container, "EndTurnButton");
                        endTurn.onClick.AddPersistentListener(c.transform.parent.GetComponent<GameplayMenu>(), "OnEndTurn");
                        return endTurn;
                    }
                    var button = _Child<Battleship.View.AbilityButton>(container, "AbilityButton" + i);
                    _Children(button, typeof(Image), "AbilityIcon", "Highlight");
                    _Child<TextMeshProUGUI>(_Child<RectTransform>(button, "Banner"), "Cost");
                    return (Button)button;
                }).ToArray());
            }),
            // A ship compartment's coordinate label is a child (the compartment hides it, not itself), and its deploy splash is
            // set off when a moved ship is dropped.
            (typeof(Battleship.View.UIPlayerShipCompartmentView), c =>
            {
                _Child<TextMeshProUGUI>(c, "CoordLabel");
                _Set(c, "m_DeploySplashObj", _Child<RectTransform>(c, "DeploySplash").gameObject);
            }),
            // A lesson's popup.
            (typeof(Battleship.FTUE.FTUELesson), c => _Set(c, "m_Prefab", _Prefab<Battleship.FTUE.FTUEScreen>("FTUEScreen").gameObject)),
            // The menus' buttons that the scene wired to their handlers and that the menus' code shows, hides, enables
            // or disables (the facebook and share buttons are components beside theirs).
            (typeof(MainMenu), c =>
            {
                // MainMenu's first-time lesson, triggered by its Setup.
                _Set(_Child<Battleship.FTUE.FTUELesson>(c, "CommandersModeLesson"), "m_FTUEId", Battleship.FTUE.EFTUEIds.CommandersMode);
                _Button(c, "m_FacebookButton", "OnConnectToFacebookClicked");
                _Button(c, "m_QuitButton", "ShowExitPopup");
            }),
            (typeof(FacebookButton), c => _Set(c, "m_Button", c.GetComponent<Button>())),
            (typeof(ShareButton), c => _Set(c, "m_ButtonComponent", c.GetComponent<Button>())),
            (typeof(CommanderSelectionMenu), c =>
            {
                _Button(c, "m_CommanderChangeButton", "OnChangeButtonPressed");
                _Button(c, "m_CancelChangeButton", "OnCancelChangeButtonPressed");
                _Button(c, "m_CommanderLockButton", "OnLockCommanderClicked");
                _Button(c, "m_PurchaseCommanderButton", "OnPurchaseButtonPressed");
            }),
            (typeof(ArenaSelectionMenu), c =>
            {
                _Button(c, "m_PurchaseButton", "OnPurchaseButtonClicked");
                _Button(c, "m_SelectArenaButton", "OnArenaSelectedClicked");
            }),
            (typeof(HeadToHeadMenu), c =>
            {
                // The lobby's difficulty toggles (Easy, Normal, Hard) in a ToggleGroup, Normal on.
                var difficulty = _Children(_Child<RectTransform>(c, "DifficultyController"), typeof(Battleship.UI.Toggle), "Easy", "Normal", "Hard");
                _Set(difficulty.Find("Normal").GetComponent<Battleship.UI.Toggle>(), "m_IsOn", true);
                difficulty.gameObject.AddComponent<Battleship.UI.ToggleGroup>();
                _Set(c, "m_DifficultyController", difficulty.transform);
                _Button(c, "m_ReadyButton", "OnReadyClicked");
                _Button(c, "m_LockCommanderButton", "OnLockCommanderClicked");
                _Button(c, "m_CancelCommanderSelectionButton", "OnCancelCommanderSelection");
                _Button(c, "m_CancelReadyButton", "OnCancelReady");
                // The friend-play buttons, shown and hidden with their container.
                var invite = _Child<RectTransform>(c, "InviteFriendsContainer");
                _Set(c, "m_InviteFriendsContainer", invite.transform);
                _Button(c, "m_ShareCodeButton", "OnShareButtonClicked").transform.SetParent(invite, false);
                _Button(c, "m_InviteFBFriendButton", "OnInviteClicked").transform.SetParent(invite, false);
                _Set(c, "m_EditCommanderButtons", new[] { "Player", "Opponent" }.Select(player =>
                {
                    Button edit = _Child<Image>(c, "Edit" + player + "CommanderButton").gameObject.AddComponent<Button>();
                    edit.onClick.AddPersistentListener(c, "OnCommanderEditClicked", player);
                    return edit;
                }).ToArray());
            }),
            (typeof(RewardsMenu), c =>
            {
                _Button(c, "m_MainMenuButton", "OnMainMenuClicked");
                _Button(c, "m_RematchButton", "OnRematchClicked");
                // The rank-up overlay: a dark image over the screen (the whole of it goes at the end) holding the animated
                // badge, whose animator starts disabled and whose clip's events switch the badge to the new rank.
                var overlay = _Prefab<Image>("Animation/PlayerBadgeRankAnimation");
                var badge = _Child<Animator>(overlay, "BadgeAnimation");
                badge.enabled = false;
                badge.runtimeAnimatorController = new RuntimeAnimatorController
                {
                    animationClips = new[] { new AnimationClip { name = "BadgeAnimation", events = new[] { ("badge", 0f), ("label", 0.02f), ("star", 0.04f) }
                        .Select(e => new AnimationEvent { functionName = "AnimationEventCallback", stringParameter = e.Item1, time = e.Item2 }).ToArray() } },
                };
                badge.gameObject.AddComponent<PlayerBadge>();
                badge.gameObject.AddComponent<PlayerBadgeAnimated>();
            }),
            // The results' animation clip, whose events play the banner's sound, flag the winner and fade the stats in.
            (typeof(ResultsMenu), c => c.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { events = new[] { ("PlaySoundEffect", 0f), ("CheckWinner", 0.5f), ("FadeLabels", 1f) }
                    .Select(e => new AnimationEvent { functionName = e.Item1, time = e.Item2 }).ToArray() } },
            }),
            // The framework's message box (an "Info" box with its OK button) and loading overlay (its default style, hidden).
            (typeof(FENLEREN.UI.MessageBoxController), c =>
            {
                var info = _Prefab<FENLEREN.UI.MessageBox>("MessageBoxes/Info");
                _Set(info, "m_MessageBoxName", "Info");
                _Set(_Child<FENLEREN.UI.MessageBoxButton>(info, "OKButton"), "m_ButtonName", "OK");
                _Set(c, "m_MessageBoxes", new[] { info });
            }),
            (typeof(FENLEREN.UI.LoadingOverlayController), c =>
            {
                var overlay = _Child<FENLEREN.UI.LoadingOverlay>(c, "DefaultOverlay");
                overlay.gameObject.SetActive(false);
                _Set(overlay, "m_StyleName", "Default");
                _Set(c, "m_LoadingStyles", new[] { overlay });
            }),
            // (new scene values go above this line)
        };

        static GameSparksService s_GameSparksService;

        /// Registers both scenes, points the save folder at saveFolder and loads scene 0.
        public static void Start(string saveFolder)
        {
            EngineHost.Reset();
            // The game's feedback queue is a plain static: empty at a start, as in a new process.
            FeedbackController.Instance.Reset();
            EngineHost.PersistentDataPath = saveFolder;
            EngineHost.BeforeAwake = _SetSceneValues;
            EngineHost.RegisterScene(0, "Splash", () =>
            {
                _Object<GDPRPopupController>();
                _Object<SplashScreen>();
            });
            EngineHost.RegisterScene(1, "Main", () =>
            {
                _Object<GDPRController>();
                _Object<EventManager>();
                s_GameSparksService = _Object<GameSparksService>();
                s_GameSparksService.gameObject.AddComponent<GameSparksUnity>();
                _Object<AppController>();
                _Object<GameController>();
                _Object<ObjectPoolManager>();
                _Object<ConnectionManager>();
                _Object<Battleship.Audio.AudioSystem>();
                _Object<Battleship.FTUE.FTUEController>();
                Camera camera = _Object<Camera>();
                camera.gameObject.tag = "MainCamera";
                _Object<EventSystem>();
                _Object<MenuManager>();
            });
            EngineHost.LoadScene(0);
            EngineHost.Frame();
        }

        static T _Object<T>() where T : Component
        {
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        static void _SetSceneValues(Component component)
        {
            if (component is AppController)
                _Set(component, "m_GSService", s_GameSparksService);
            foreach (var (type, set) in s_SceneValues)
            {
                if (type.IsInstanceOfType(component))
                    set(component);
            }
        }

        /// Named children of owner, each carrying a component of that type; returns owner.
        static T _Children<T>(T owner, Type component, params string[] names) where T : Component
        {
            foreach (string name in names)
                _Child(owner, name, component);
            return owner;
        }

        /// The prefab asset of that name with the game's script T on it (a blank field of T's that comes back to
        /// this prefab finds it loaded).
        static T _Prefab<T>(string name) where T : Component
        {
            var prefab = Resources.Load<GameObject>(name);
            return prefab.GetComponent<T>() ?? prefab.AddComponent<T>();
        }

        /// A button (an image) named after owner's field, with its label as child 0, wired to owner's handler; the field holds
        /// it, or the component of the field's type beside it.
        static Button _Button(Component owner, string field, string handler, string label = "Label")
        {
            Button button = _Child<Image>(owner, field.Substring(2)).gameObject.AddComponent<Button>();
            _Child<TextMeshProUGUI>(button, label);
            button.onClick.AddPersistentListener(owner, handler);
            Type type = _Field(owner.GetType(), field).FieldType;
            _Set(owner, field, type == typeof(Button) ? button : button.gameObject.AddComponent(type));
            return button;
        }

        /// A centred square child of owner, size px wide, y px above the centre.
        static RectTransform _Placeholder(Component owner, string name, float size, float y)
        {
            var placeholder = _Child<RectTransform>(owner, name);
            placeholder.sizeDelta = new Vector2(size, size);
            placeholder.anchoredPosition = new Vector2(0, y);
            if (owner is Battleship.View.UIGridView)
                _Set(owner, "m_" + name, placeholder);
            return placeholder;
        }

        static T _Child<T>(Component owner, string name) where T : Component
        {
            return (T)_Child(owner, name, typeof(T));
        }

        static Component _Child(Component owner, string name, Type component)
        {
            var child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            return child.GetComponent(component) ?? child.AddComponent(component);
        }

        static Array _Array(Type arrayType, int length, Action<object[], int> fill)
        {
            Type element = arrayType.GetElementType();
            Array array = Array.CreateInstance(element, length);
            for (int i = 0; i < length; i++)
            {
                object[] box = { Activator.CreateInstance(element) };
                fill(box, i);
                array.SetValue(box[0], i);
            }
            return array;
        }

        static void _Set(object[] box, string field, object value)
        {
            object target = box[0];
            _Field(target.GetType(), field).SetValue(target, value);
            box[0] = target;
        }

        static void _Set(object target, string field, object value)
        {
            _Field(target.GetType(), field).SetValue(target, value);
        }

        static FieldInfo _Field(Type type, string field)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (info != null)
                    return info;
            }
            throw new MissingFieldException(field);
        }
    }
}
