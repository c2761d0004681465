// A match against the computer in Commanders mode, and the rules of the fleets' abilities: each is chosen on
// the action bar (or through the handler the bar calls), aimed on the grid, accepted, and strikes for its cost.
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.GameLogic.Player;
using Battleship.GameLogic.Player.States;
using Xunit;

namespace Battleship.Tests
{
    [Collection("Engine")]
    public class CommandersMatchTests
    {
        static readonly string[] s_Abilities = { "SR", "BB", "MN", "AS", "TP", "PS", "SV", "ST", "RD", "CV", "JM", "SH", "GP", "NM", "DC", "BM", "AC", "MV" };

        [Fact]
        public void CommandersMatchIsPlayedToTheEndAndTheComputerUsesItsFleetsAbilities()
        {
            Play play = _StartMatch("IGN");
            Game game = _Game();
            GamePlayer me = game.GetLocalPlayer(), computer = _Opponent(game);
            Assert.Equal(EGameMode.Commanders, game.GameModifiers.GameMode);
            Assert.Equal("IGN", me.commanderId);

            // Misses only, turn after turn, until the computer has used an ability of its own fleet and the player has
            // the 5 energy of a salvo; each turn gives 2 energy, and the action bar offers Mine, Sonar, Bomb and the
            // fleet's Salvo with their costs.
            // (A turn in which the computer's jammer holds the player's abilities is played as the others.)
            for (int turn = 0; turn < 12 && (!_UsedAbility(game, computer) || me.Energy < 5
                || me.Logic.IsStateAvailable(GamePlayer.EState.Salvo) != GameLogic.Rules.EStateTransitionErrorCode.None); turn++)
            {
                _ToMyTurn(play);
                int energy = me.Energy;
                Assert.Equal(new[] { "2", "2", "4", "5" }, _Labels(play, "Cost"));
                play.Run(_Cell("OffenseGrid", _Cells(computer, false)[0]), "wait 3");
                _Dismiss(play);
                Assert.Contains("EndTurn", _Buttons(play));
                play.Run("tap EndTurn", "wait 2");
                _ToMyTurn(play);
                Assert.True(me.Energy >= energy + 2 + _HitsTaken(game, me), "the turn and the hits taken gave no energy");
            }
            Assert.True(_UsedAbility(game, computer), "the computer used no ability of its fleet");

            // The fleet's ability from the bar, then single shots at the ships, a hit giving another shot.
            int before = me.Energy;
            // The special ability's lesson may come up first: it is closed and the button tapped again.
            for (int i = 0; i < 5 && me.state != GamePlayer.EState.Salvo; i++)
            {
                play.Run("wait 1");
                _Dismiss(play);
                play.Run("tap Salvo", "wait 1");
            }
            Assert.Equal(GamePlayer.EState.Salvo, me.state);
            foreach (Coord c in _Cells(computer, false).Take(3))
                play.Run(_Cell("OffenseGrid", c));
            play.Run("press OnAccept", "wait 5");
            Assert.Equal(before - 5, me.Energy);
            _Dismiss(play);
            for (int i = 0; i < 100 && !game.m_Ended; i++)
            {
                _ToMyTurn(play);
                if (_Buttons(play).Contains("EndTurn"))
                    play.Run("tap EndTurn", "wait 1");
                else
                    play.Run(_Cell("OffenseGrid", computer.grid.cellList.First(c => c.ship != null && c.IsAttackable(false, true)).id), "wait 1");
            }
            Assert.True(game.m_Ended);
            Assert.Equal(me.playerId, game.winnerId);

            for (int i = 0; i < 15 && !play.Menus.Contains("ResultsMenu"); i++)
                play.Run("wait 1");
            Assert.Contains("ResultsMenu", play.Menus);
            play.Run("press OnContinueClicked", "wait 1");
            Assert.Contains("RewardsMenu", play.Menus);
            play.Run("wait 15", "press OnMainMenuClicked", "wait 2");
            Assert.Contains("MainMenu", play.Menus);
        }

        // ---- energy ----

        [Fact]
        public void AbilityWithoutEnoughEnergyIsRefusedOnTheBarAndByItsAction()
        {
            Play play = _ToMyTurn(_StartMatch("ENG"));
            Game game = _Game();
            GamePlayer me = game.GetLocalPlayer(), them = _Opponent(game);
            GameController.GiveEnergyCheat(3 - me.Energy);
            play.Run("wait 1");

            // Bomb costs 4: its button is disabled; torpedo (4, off the bar) is refused as the bar's check refuses it;
            // the turn can't end before its shot.
            Assert.DoesNotContain("Bomb", _Buttons(play));
            play.Run("tap Bomb", "press OnActionPressed Torpedo", "press OnEndTurn", "wait 1");
            Assert.Contains("? no active button Bomb", play.Output.ToString());
            Assert.Contains("? OnActionPressed Torpedo: the action bar does not offer it now", play.Output.ToString());
            Assert.Contains("? OnEndTurn: its button is hidden or disabled", play.Output.ToString());
            Assert.Equal(GamePlayer.EState.SingleShot, me.state);
            Assert.Equal(EActionErrorCode.PlayerMustHaveEnergyRule,
                game.ExecuteAction(new ActionBomb(me.playerId, me.FindAbility(ActionBomb.TYPE_ID), _Square(them.grid))));
            Assert.Equal(3, me.Energy);

            // The bar as it was: after a miss it offers the end of the turn, which its button ends.
            play.Run(_Cell("OffenseGrid", _Cells(them, false)[0]), "wait 3");
            _Dismiss(play);
            Assert.Contains("EndTurn", _Buttons(play));
            play.Run("tap EndTurn", "wait 1");
            Assert.Equal(them.playerId, game.currentPlayerTurn);
            Assert.DoesNotContain("NullReferenceException", play.Output.ToString());

            // With the energy it costs (the turn gave 2), the same button is offered and chosen.
            _ToMyTurn(play);
            Assert.Contains("Bomb", _Buttons(play));
            play.Run("tap Bomb", "wait 1");
            Assert.Equal(GamePlayer.EState.Bomb, me.state);
        }

        // ---- the fleets' abilities on the grid ----

        [Fact]
        public void EngineerFleetsAbilitiesStrikeTheOpponentsGridForTheirCost()
        {
            Play play = _ToMyTurn(_StartMatch("ENG"));
            Game game = _Game();
            GamePlayer me = game.GetLocalPlayer(), them = _Opponent(game);
            Grid grid = them.grid;
            Coord miss = _Cells(them, false)[0];
            play.Run(_Cell("OffenseGrid", miss), "wait 3");
            Assert.Equal(Cell.State.MISS, grid[miss].state);
            _Dismiss(play);
            GameController.GiveEnergyCheat(40);
            play.Run("wait 1");

            // Air strike: the whole row of the cell tapped.
            int row = _Cells(them, false).First(c => c.y != miss.y && c.y != 0).y;
            _Fire(play, me, 5, "tap AirStrike", "wait 1", $"cell OffenseGrid {row} 0");
            Assert.All(grid.cellList.Where(c => c.id.y == row), c => Assert.NotEqual(Cell.State.UNATTACKED, c.state));

            // Torpedo (not on the bar, which shows Air strike): from the edge, along its line, up to the first ship.
            int attacked = _Attacked(grid);
            _Fire(play, me, 4, "press OnActionPressed Torpedo", "wait 1");
            Assert.True(_Attacked(grid) > attacked);

            // Projectiles: three random cells.
            attacked = _Attacked(grid);
            _Fire(play, me, 4, "press OnActionPressed Projectiles", "wait 1");
            Assert.Equal(attacked + 3, _Attacked(grid));

            // Bomb: a 2x2 square at the cell tapped.
            Coord corner = _Square(grid);
            _Fire(play, me, 4, "tap Bomb", "wait 1", _Cell("OffenseGrid", corner));
            Assert.NotEqual(Cell.State.UNATTACKED, grid[new Coord(corner.x + 1, corner.y + 1)].state);

            // Sonar: a probe on the missed cell; mine: on an empty cell of the player's own grid.
            _Fire(play, me, 2, "tap Sonar", "wait 1", _Cell("OffenseGrid", miss));
            Assert.Equal(Cell.State.PROBE, grid[miss].state);
            Coord empty = _Cells(me, false)[0];
            _Fire(play, me, 2, "tap Mine", "wait 1", _Cell("DefenseGrid", empty));
            Assert.Equal(Cell.State.MINE, me.grid[empty].state);
        }

        [Fact]
        public void IgnFleetsSalvoSurgicalStrikeAndRadarStrikeTheOpponentsGridForTheirCost()
        {
            Play play = _ToMyTurn(_StartMatch("IGN"));
            Game game = _Game();
            GamePlayer me = game.GetLocalPlayer(), them = _Opponent(game);
            Grid grid = them.grid;
            GameController.GiveEnergyCheat(30);
            play.Run("wait 1");

            // Salvo: the three cells picked; a cell tapped twice is unpicked.
            Coord[] picked = _Cells(them, false).Take(4).ToArray();
            _Fire(play, me, 5, "tap Salvo", "wait 1", _Cell("OffenseGrid", picked[0]), _Cell("OffenseGrid", picked[3]), _Cell("OffenseGrid", picked[3]),
                _Cell("OffenseGrid", picked[1]), _Cell("OffenseGrid", picked[2]));
            Assert.All(picked.Take(3), c => Assert.Equal(Cell.State.MISS, grid[c].state));
            Assert.Equal(Cell.State.UNATTACKED, grid[picked[3]].state);

            // Surgical strike on one cell of a ship: the whole ship is struck and sunk.
            Ship ship = them.fleet[2];
            _Fire(play, me, 6, "press OnActionPressed SurgicalStrike", "wait 1", _Cell("OffenseGrid", ship.compartmentList[0].GetGridCoord()));
            Assert.All(ship.compartmentList, c => Assert.Equal(Cell.State.HIT, grid[c.GetGridCoord()].state));
            Assert.False(ship.IsActive());
            _Dismiss(play);

            // Radar: one intact compartment of the opponent's fleet is revealed.
            _Fire(play, me, 3, "press OnActionPressed Radar", "wait 1");
            Assert.Single(them.fleet.SelectMany(s => s.compartmentList), c => c.state == ShipCompartment.State.RADAR);
        }

        [Fact]
        public void ItaFleetsCorvusShieldAndJammerActOnTheGridsForTheirCost()
        {
            Play play = _ToMyTurn(_StartMatch("ITA"));
            Game game = _Game();
            GamePlayer me = game.GetLocalPlayer(), them = _Opponent(game);
            Grid grid = them.grid;
            Coord hit = them.fleet[0].compartmentList[0].GetGridCoord();
            play.Run(_Cell("OffenseGrid", hit), "wait 3");
            _Dismiss(play);
            // Another of the computer's ships sunk: its hits are no more corvus's to pick.
            foreach (ShipCompartment part in them.fleet[4].compartmentList)
                Assert.Equal(EActionErrorCode.NoError, game.ExecuteAction(new ActionSingleShot(me.playerId, part.GetGridCoord())));
            play.Settle();
            GameController.GiveEnergyCheat(30);
            play.Run("wait 1");

            // Corvus: the hit cell picked sends its legionaries on an attackable neighbour.
            int attacked = _Attacked(grid);
            _Fire(play, me, 4, "press OnActionPressed Corvus", "wait 1", _Cell("OffenseGrid", hit));
            Assert.Equal(attacked + 1, _Attacked(grid));
            _Dismiss(play);

            // Shield (on the bar): the own ship cells picked are shielded.
            Coord[] shielded = _Cells(me, true).Take(2).ToArray();
            play.Run("wait 1", "tap Shield", "wait 1");
            Assert.Contains("StateLabel: Shield: Pick 2 cells", play.Screen);
            _Fire(play, me, 3, _Cell("DefenseGrid", shielded[0]), _Cell("DefenseGrid", shielded[1]));
            Assert.All(shielded, c => Assert.Equal(Cell.State.SHIELD, me.grid[c].state));

            // Jammer: in the computer's next turn, none of its abilities can be used.
            _Fire(play, me, 3, "press OnActionPressed Jammer", "wait 1");
            play.Run(_Cell("OffenseGrid", _Cells(them, false)[0]), "wait 3");
            Assert.Contains("EndTurn", _Buttons(play));
            play.Run("tap EndTurn", "wait 1");
            Assert.Equal(them.playerId, game.currentPlayerTurn);
            Assert.Equal(GameLogic.Rules.EStateTransitionErrorCode.OpponentHasNotUsedJammerRule, them.Logic.IsStateAvailable(GamePlayer.EState.Mine));
            _ToMyTurn(play);
            Assert.DoesNotContain(game.history.GetGameTurn(game.currentTurn - 1).actions, a => s_Abilities.Contains(a.type));
        }

        [Fact]
        public void BoughtFleetsAbilitiesStrikeTheOpponentsGridForTheirCost()
        {
            // Vikings: guided projectiles (on the bar) hit the ship cells of the 3x3 area; bombardment strikes 5 of its cells.
            Play play = _ToMyTurn(_StartMatch("VIK", "commander_vik"));
            GamePlayer me = _Game().GetLocalPlayer(), them = _Opponent(_Game());
            Assert.Equal("VIK", me.commanderId);
            GameController.GiveEnergyCheat(30);
            // An area around the smallest ship: the ship cells are struck first, so with no more than 3 of them it sinks.
            Ship small = them.fleet[4];
            Coord area = them.grid.cellList.Select(c => c.id).Where(c => c.x <= them.grid.bounds.w - 3 && c.y <= them.grid.bounds.h - 3
                && small.compartmentList.All(s => s.GetGridCoord().x - c.x is >= 0 and < 3 && s.GetGridCoord().y - c.y is >= 0 and < 3))
                .OrderBy(c => _InArea(them.grid, c, x => x.ship != null)).First();
            int shipCells = _InArea(them.grid, area, c => c.ship != null);
            play.Run("wait 1", "tap GuidedProjectiles", "wait 1");
            Assert.Contains("StateLabel: Guided Projectiles: Will hit 3 ", play.Screen);
            _Fire(play, me, 5, _Cell("OffenseGrid", area));
            Assert.Equal(Math.Min(3, shipCells), _InArea(them.grid, area, c => c.state == Cell.State.HIT));
            if (shipCells <= 3)
                Assert.False(small.IsActive());
            _Dismiss(play);
            area = _Area(them.grid, c => c.state == Cell.State.UNATTACKED);
            _Fire(play, me, 6, "press OnActionPressed Bombardment", "wait 1", $"cell OffenseGrid {area.y + 1} {area.x + 1}");
            Assert.Equal(5, _InArea(them.grid, area, c => c.state != Cell.State.UNATTACKED));

            // Napoleon: archers strike the centre tapped and 3 cells around it; the near-miss detector shows which
            // of the misses picked lie next to a ship.
            play = _ToMyTurn(_StartMatch("NPL", "commander_npl"));
            me = _Game().GetLocalPlayer();
            them = _Opponent(_Game());
            Assert.Equal("NPL", me.commanderId);
            Coord near = _Cells(them, false).First(c => _Neighbours(them.grid, c).Any(n => n.ship != null));
            play.Run(_Cell("OffenseGrid", near), "wait 3");
            _Dismiss(play);
            GameController.GiveEnergyCheat(30);
            area = _Area(them.grid, c => c.state == Cell.State.UNATTACKED && c.ship == null);
            _Fire(play, me, 5, "press OnActionPressed Archers", "wait 1", $"cell OffenseGrid {area.y + 1} {area.x + 1}");
            Assert.Equal(Cell.State.MISS, them.grid[new Coord(area.x + 1, area.y + 1)].state);
            Assert.Equal(4, _InArea(them.grid, area, c => c.state == Cell.State.MISS));
            Coord[] misses = new[] { near }.Concat(them.grid.cellList.Where(c => c.state == Cell.State.MISS && c.id != near).Select(c => c.id)).Take(3).ToArray();
            _Fire(play, me, 2, new[] { "tap NearMissDetector", "wait 1" }.Concat(misses.Select(c => _Cell("OffenseGrid", c))).ToArray());
            Assert.Equal(Cell.State.NEAR_MISS, them.grid[near].state);
            Assert.All(misses.Where(c => !Enumerable.Range(0, 9).Select(i => them.grid[new Coord(c.x - 1 + i % 3, c.y - 1 + i / 3)])
                .Any(n => n != null && n.ship != null && n.state == Cell.State.UNATTACKED)), c => Assert.Equal(Cell.State.MISS, them.grid[c].state));

            // Rayne: decoys on the empty own cells picked.
            play = _ToMyTurn(_StartMatch("RYN", "commander_ryn"));
            me = _Game().GetLocalPlayer();
            Assert.Equal("RYN", me.commanderId);
            GameController.GiveEnergyCheat(30);
            Coord[] decoys = _Cells(me, false).Take(2).ToArray();
            play.Run("wait 1", "tap Decoy", "wait 1");
            Assert.Contains("StateLabel: Decoy: Pick 2 cells", play.Screen);
            _Fire(play, me, 3, _Cell("DefenseGrid", decoys[0]), _Cell("DefenseGrid", decoys[1]));
            Assert.All(decoys, c => Assert.Equal(Cell.State.DECOY, me.grid[c].state));

            // Air force: a ship dragged on the own grid to free cells moves there.
            play = _ToMyTurn(_StartMatch("AAF", "commander_aaf"));
            me = _Game().GetLocalPlayer();
            Assert.Equal("AAF", me.commanderId);
            GameController.GiveEnergyCheat(30);
            Ship moved = me.fleet[4];
            Coord from = moved.compartmentList[0].GetGridCoord();
            Coord to = _Cells(me, false).First(c => _FreeFor(me, moved, c, from));
            _Fire(play, me, 3, "tap MoveShip", "wait 1", $"drag DefenseGrid {from.y} {from.x} {to.y} {to.x}");
            Assert.Equal(to, moved.compartmentList[0].GetGridCoord());
            Assert.Equal(moved, me.grid[to].ship);
        }

        // ---- the computer's abilities ----

        [Fact]
        public void ComputersAbilityStatesStrikeThePlayersGridForTheirCost()
        {
            // The computer's commander is set in the lobby (the opponent's edit) and its difficulty with the toggles;
            // each state is run as the computer's turn runs it, after its reasoning has weighed the grid.
            var fleets = new (string commander, AIPlayerLogic.EAIDifficulty difficulty, string[] abilities)[]
            {
                ("ENG", AIPlayerLogic.EAIDifficulty.Easy, new[] { "AS", "TP", "PS", "BB", "SR", "MN" }),
                ("ENG", AIPlayerLogic.EAIDifficulty.Hard, new[] { "AS" }), // the air strike aims otherwise on Easy
                ("IGN", AIPlayerLogic.EAIDifficulty.Normal, new[] { "SV", "ST", "RD" }), ("ITA", AIPlayerLogic.EAIDifficulty.Hard, new[] { "CV", "JM", "SH" }),
                ("VIK", AIPlayerLogic.EAIDifficulty.Easy, new[] { "BM" }), ("NPL", AIPlayerLogic.EAIDifficulty.Hard, new[] { "AC" }),
            };
            foreach (var (commander, difficulty, abilities) in fleets)
            {
                Play play = _ToMyTurn(_StartMatch("IGN", null, commander, difficulty.ToString()));
                Game game = _Game();
                GamePlayer me = game.GetLocalPlayer(), computer = _Opponent(game);
                Assert.Equal(commander, computer.commanderId);
                Assert.Equal(difficulty, ((AIPlayerLogic)computer.Logic).aiDiff);
                // The player's miss and sonar leave a probe on the computer's grid (its mine still goes on a free cell).
                Coord probe = _Cells(computer, false)[0];
                Assert.Equal(EActionErrorCode.NoError, game.ExecuteAction(new ActionSingleShot(me.playerId, probe)));
                Assert.Equal(EActionErrorCode.NoError, game.ExecuteAction(new ActionSonar(me.playerId, me.FindAbility(ActionSonar.TYPE_ID), probe)));
                Assert.Equal(EActionErrorCode.NoError, game.ExecuteAction(new ActionEndTurn(me.playerId), true, false));
                Assert.Equal(computer.playerId, game.currentPlayerTurn);
                computer.Energy = 40;
                // A hit and a miss of the computer on the player's grid, for corvus and sonar.
                Assert.Equal(EActionErrorCode.NoError, game.ExecuteAction(new ActionSingleShot(computer.playerId, _Cells(me, true)[0])));
                Assert.Equal(EActionErrorCode.NoError, game.ExecuteAction(new ActionSingleShot(computer.playerId, _Cells(me, false)[0])));
                foreach (string ability in abilities)
                {
                    AIPlayerLogic logic = (AIPlayerLogic)computer.Logic;
                    logic.reasoning.DeliberateAction();
                    PlayerState state = _ComputerState(ability, game, computer);
                    int energy = computer.Energy, attacked = _Attacked(me.grid);
                    state.Enter();
                    bool done = false;
                    for (int i = 0; i < 10 && !done; i++)
                        done = state.Update();
                    state.Exit();
                    Assert.True(done, commander + " " + ability + " never finished");
                    Assert.Contains(game.history.GetGameTurn(game.currentTurn).actions, a => a.type == ability && a.playerId == computer.playerId);
                    Assert.Equal(energy - computer.GetCostForAbility(computer.FindAbility(ability)), computer.Energy);
                    if (ability is "AS" or "TP" or "PS" or "BB" or "SV" or "ST" or "CV" or "BM" or "AC")
                        Assert.True(_Attacked(me.grid) > attacked, commander + " " + ability + " struck nothing");
                    if (ability == "MN")
                        Assert.Single(computer.grid.cellList, c => c.state == Cell.State.MINE && c.ship == null);
                }
                play.Run("wait 3");
            }
        }

        static PlayerState _ComputerState(string ability, Game game, GamePlayer computer) => ability switch
        {
            "AS" => new AAirStrikeState(game, computer), "TP" => new ATorpedoState(game, computer), "PS" => new AProjectilesState(game, computer),
            "BB" => new ABombState(game, computer), "SR" => new ASonarState(game, computer), "MN" => new AMineState(game, computer),
            "SV" => new ASalvoState(game, computer), "ST" => new ASurgicalStrikeState(game, computer), "RD" => new ARadarState(game, computer),
            "CV" => new ACorvusState(game, computer), "JM" => new AJammerState(game, computer), "SH" => new AShieldState(game, computer),
            "BM" => new ABombardmentState(game, computer), _ => new AArchersState(game, computer),
        };

        // ---- helpers ----

        static Play _StartMatch(string commander, string purchase = null, string opponent = null, string difficulty = "Normal")
        {
            Play play = Play.OnMainMenu(purchase).Run("press OnSoloPlayClicked", "wait 1", "press OnCommanderModeSelected", "wait 1", "press OnArenaSelectedClicked", "wait 1",
                "tap " + commander + "/Button", "wait 1");
            if (opponent == null)
                play.Run("press OnReadyClicked", "wait 1");
            else
            {
                // The lobby's edit buttons for the computer's commander are hidden: the test calls their handlers.
                var lobby = UnityEngine.Object.FindObjectOfType<Battleship.UI.MenuSystem.HeadToHeadMenu>();
                lobby.OnCommanderEditClicked("Opponent");
                play.Run("tap " + opponent + "/Button");
                lobby.OnLockCommanderClicked();
                play.Run("wait 1");
            }
            return play.Run(difficulty == "Normal" ? new string[0] : new[] { "tap " + difficulty })
                .Run("press OnReadyClicked", "wait 3", "press OnReadyClicked", "wait 8");
        }

        /// Plays on (lessons dismissed, the computer's turn waited out) until the player can act on their turn.
        static Play _ToMyTurn(Play play)
        {
            for (int i = 0; i < 120; i++)
            {
                _Dismiss(play);
                Game game = _Game();
                if (game.currentPlayerTurn == game.GetLocalPlayer().playerId && FeedbackController.Instance.IsFinished()
                    && game.GetLocalPlayer().state == GamePlayer.EState.SingleShot)
                    return play;
                play.Run("wait 0.5");
            }
            string log = play.Output.ToString();
            throw new Xunit.Sdk.XunitException("the player's turn never came:\n" + play.Screen + log.Substring(Math.Max(0, log.Length - 6000)));
        }

        static void _Dismiss(Play play)
        {
            for (int i = 0; i < 10 && UnityEngine.Object.FindObjectOfType<Battleship.FTUE.FTUEScreen>() != null; i++)
                play.Run("press OnDismiss", "wait 1");
        }

        /// Chooses, aims and accepts an ability, and checks the energy it costs.
        static void _Fire(Play play, GamePlayer me, int cost, params string[] lines)
        {
            play.Run("wait 1");
            int energy = me.Energy;
            play.Run(lines);
            Assert.Contains("AcceptButton", _Buttons(play));
            play.Run("press OnAccept", "wait 1");
            for (int i = 0; i < 20 && me.state != GamePlayer.EState.SingleShot; i++)
            {
                _Dismiss(play);
                play.Run("wait 1");
            }
            Assert.Equal(energy - cost, me.Energy);
            if (me.state != GamePlayer.EState.SingleShot)
            {
                string log = play.Output.ToString();
                throw new Xunit.Sdk.XunitException("still in " + me.state + ":\n" + play.Screen + log.Substring(Math.Max(0, log.Length - 5000)));
            }
        }

        static Game _Game() => GameController.Instance.GetGame();

        static GamePlayer _Opponent(Game game) => game.GetOpponentForPlayer(game.GetLocalPlayer().playerId);

        static string _Cell(string grid, Coord c) => $"cell {grid} {c.y} {c.x}";

        /// The unattacked cells of the player's grid, with or without a ship.
        static List<Coord> _Cells(GamePlayer owner, bool ships) =>
            owner.grid.cellList.Where(c => c.state == Cell.State.UNATTACKED && (c.ship != null) == ships).Select(c => c.id).ToList();

        /// The top-left corner of a 2x2 square of unattacked cells.
        static Coord _Square(Grid grid) => grid.cellList.Select(c => c.id).First(c => new[] { c, new Coord(c.x + 1, c.y), new Coord(c.x, c.y + 1), new Coord(c.x + 1, c.y + 1) }
            .All(s => grid[s] != null && grid[s].state == Cell.State.UNATTACKED));

        static int _Attacked(Grid grid) => grid.cellList.Count(c => c.state != Cell.State.UNATTACKED);

        static IEnumerable<Cell> _Neighbours(Grid grid, Coord c) =>
            new[] { new Coord(c.x + 1, c.y), new Coord(c.x - 1, c.y), new Coord(c.x, c.y + 1), new Coord(c.x, c.y - 1) }.Select(n => grid[n]).Where(n => n != null);

        /// The top-left corner of a 3x3 area inside the grid whose cells all match, the farthest from the top-left
        /// corner, where a pattern's preview starts (a tap inside the preview would not move it).
        static Coord _Area(Grid grid, Func<Cell, bool> match) =>
            grid.cellList.Select(c => c.id).Where(c => c.x <= grid.bounds.w - 3 && c.y <= grid.bounds.h - 3)
                .OrderByDescending(c => _InArea(grid, c, match)).ThenByDescending(c => c.x + c.y).First();

        static int _InArea(Grid grid, Coord corner, Func<Cell, bool> match) =>
            Enumerable.Range(0, 9).Select(i => grid[new Coord(corner.x + i % 3, corner.y + i / 3)]).Count(match);

        static bool _FreeFor(GamePlayer owner, Ship ship, Coord to, Coord from)
        {
            Coord delta = new Coord(to.x - from.x, to.y - from.y);
            return delta != new Coord(0, 0) && ship.compartmentList.All(c =>
            {
                Cell cell = owner.grid[c.GetGridCoord() + delta];
                return cell != null && cell.state == Cell.State.UNATTACKED && (cell.ship == null || cell.ship == ship);
            });
        }

        static bool _UsedAbility(Game game, GamePlayer player) =>
            Enumerable.Range(0, game.currentTurn + 1).Select(t => game.history.GetGameTurn(t)).Where(t => t != null)
                .SelectMany(t => t.actions).Any(a => a.playerId == player.playerId && s_Abilities.Contains(a.type));

        /// The energy the player earned for hits taken in the computer's turn that followed the player's turn.
        static int _HitsTaken(Game game, GamePlayer me) =>
            game.history.GetGameTurn(game.currentTurn - 1).actions.SelectMany(a => a.GetActionsList()).Distinct()
                .Count(a => a.type == ActionGiveEnergy.TYPE_ID && a.playerId == me.playerId);

        static List<string> _Buttons(Play play) =>
            play.Screen.Split('\n').First(l => l.StartsWith("buttons:")).Substring(8).Split(',').Select(s => s.Trim()).ToList();

        static List<string> _Labels(Play play, string name) =>
            play.Screen.Split('\n').Where(l => l.StartsWith("  " + name + ": ")).Select(l => l.Substring(name.Length + 4).Trim()).ToList();
    }
}
