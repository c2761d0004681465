/*
 * Each action rule answers one yes-or-no question about a proposed action and reports its own
 * error code. Most rules read their inputs from the untyped args array by position and cast them,
 * so a caller must pass them in the order and types each Check reads. Target checks look up the
 * opponent of the acting player, while the own-cell and ship rules read the acting player's grid.
 * The turn-limit rules count actions already recorded in the current turn's history.
 */
using Battleship.Data.Action;
using Battleship.Data;
using Battleship.Data.Logic;
using Action = Battleship.Data.Action.GameAction;

namespace Battleship.GameLogic.Rules
{
	class MustBePlayersTurnRule : IActionRule
    {
		/// <summary>
		/// Passes only when the acting player's id equals the player whose turn it is.
		/// </summary>
		public bool Check(Action action, Game game, params object[] args)
        {
		    return action.playerId == game.currentPlayerTurn;
		}
        public EActionErrorCode GetCode()
        {
		    return EActionErrorCode.MustBePlayersTurnRule;
		}
	}
    class CellMustHaveClearRadiusRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            // args[0] is the centre coordinate and args[1] the radius. Both are unboxing casts, so
            // arguments of another type throw InvalidCastException.
            Coord targetCoord = (Coord)args[0];
            int clearRadius = (int)args[1];
            Grid grid = game.GetOpponentForPlayer(action.playerId).grid;
            // Walks the (2r+1)-by-(2r+1) square centred on the target. With radius 1 and target
            // (4,4), that is the 9 cells from (3,3) to (5,5). The check fails at the first
            // coordinate for which the grid indexer gives null.
            for (int x = -clearRadius; x <= clearRadius; x++)
            {
                for (int y = -clearRadius; y <= clearRadius; y++)
                {
                    Coord offset = new Coord(x, y);
                    Coord checkCoord = targetCoord + offset;
                    if ((grid[checkCoord]) == null)
                        return false;
                }
            }
            return true;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.CellMustHaveClearRadiusRule;
        }
    }

    class MustHaveOneUnattackedCellInSquare : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            Coord topLeft = (Coord)args[0];
            int size = (int)args[1];
            Grid grid = game.GetOpponentForPlayer(action.playerId).grid;
            // Walks the size-by-size square whose top-left is args[0]. For example, size 2 at
            // (3,4) checks (3,4), (4,4), (3,5) and (4,5). The rule passes at the first cell
            // IsAttackable accepts, and a size of 0 fails because no cell is checked.
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    Coord offset = new Coord(x, y);
                    Coord checkCoord = topLeft + offset;
                    Cell cell = grid[checkCoord];
                    if (cell.IsAttackable(false, true))
                        return true;
                }
            }
            return false;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.MustHaveOneUnattackedCellInSquare;
        }
    }

    class CellMustHaveClearSquareRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            Coord topLeft = (Coord)args[0];
            int size = (int)args[1];
            Grid grid = game.GetOpponentForPlayer(action.playerId).grid;
            // This is the same square walk, but every cell must be non-null. A size of 0 passes
            // because no cell is checked.
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    Coord offset = new Coord(x, y);
                    Coord checkCoord = topLeft + offset;
                    if ((grid[checkCoord]) == null)
                        return false;
                }
            }
            return true;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.CellMustHaveClearSquareRule;
        }
    }

    class AllShipCompartmentsAreHit : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            // args[0] is cast with "as", so an argument that is not a Ship reaches IsShipDestroyed
            // as null.
            Ship ship = args[0] as Ship;
            return GridLogic.IsShipDestroyed(ship);
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.AllShipCompartmentsAreHit;
        }
    }

    class OwnCellMustBeUnattackedRule : IActionRule
    {
		public bool Check(Action action, Game game, params object[] args)
        {
		    Coord ownCoord = (Coord)args[0];
			// Reads the acting player's own grid, not the opponent's.
			Cell ownCell = game.GetPlayerById(action.playerId).grid[ownCoord];
			return ownCell.state == Cell.State.UNATTACKED;
		}
        public EActionErrorCode GetCode()
        {
		    return EActionErrorCode.OwnCellMustBeUnattackedRule;
		}
	}

    class CellMustHaveIntactShipCompartmentRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            Coord coord = (Coord)args[0];
            // The grid comes from args[1] rather than from either player, so the caller chooses
            // which grid to check. The ship null test short-circuits before GetShipCompartment is
            // called.
            Grid grid = (Grid)args[1];
            Cell cell = grid[coord];
            return cell.ship != null && cell.GetShipCompartment().state == ShipCompartment.State.INTACT;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.CellMustHaveIntactShipCompartmentRule;
        }
    }

    class OwnCellMustBeEmptyRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            Coord ownCoord = (Coord)args[0];
            Cell ownCell = game.GetPlayerById(action.playerId).grid[ownCoord];
            // Here "empty" means only that no ship is on the cell; the cell's attack state is not
            // checked.
            return ownCell.ship == null;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.OwnCellMustBeEmptyRule;
        }
    }

    class OpponentsCellMustBeUnattackedRule : IActionRule
    {
		public bool Check(Action action, Game game, params object[] args)
        {
		    Coord targetCoord = (Coord)args[0];
			Cell targetCell = game.GetOpponentForPlayer(action.playerId).grid[targetCoord];
			// This is a strict test: only UNATTACKED passes, whereas the attackable rules below
			// defer to IsAttackable.
			return targetCell.state == Cell.State.UNATTACKED;
		}
        public EActionErrorCode GetCode()
        {
		    return EActionErrorCode.OpponentsCellMustBeUnattackedRule;
		}
	}

    class NumCellsMustBeAttackableRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            Coord[] targetCoords = (Coord[])args[0];
            int numCells = (int)args[1];
            int matched = 0;
            // Null cells are skipped. The rule passes when the attackable count reaches args[1].
            // For example, 5 coordinates with 3 attackable pass for a need of 3 and fail for a
            // need of 4. A need of 0 always passes.
            for (int i = 0; i < targetCoords.Length; i++)
            {
                Cell targetCell = game.GetOpponentForPlayer(action.playerId).grid[targetCoords[i]];
                if (targetCell != null && targetCell.IsAttackable(false, true))
                    matched++;
            }
            return matched >= numCells;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.NumCellsMustBeAttackableRule;
        }
    }

    class OpponentsCellMustBeAttackableRule : IActionRule
    {
		public bool Check(Action action, Game game, params object[] args)
        {
		    Coord targetCoord = (Coord)args[0];
			Cell targetCell = game.GetOpponentForPlayer(action.playerId).grid[targetCoord];
			return targetCell.IsAttackable(false, true);
		}
        public EActionErrorCode GetCode()
        {
		    return EActionErrorCode.CellMustBeUnattackedOrMineRule;
		}
	}

    class CellMustBeMissedRule : IActionRule
    {
		public bool Check(Action action, Game game, params object[] args)
        {
		    Coord targetCoord = (Coord)args[0];
			Cell targetCell = game.GetOpponentForPlayer(action.playerId).grid[targetCoord];
			// MISS and NEAR_MISS both count as missed.
			return targetCell.state == Cell.State.MISS || targetCell.state == Cell.State.NEAR_MISS;
		}
        public EActionErrorCode GetCode()
        {
		    return EActionErrorCode.CellMustBeMissedRule;
		}
	}

    class CellMustBeMissedOrExplodedMineRule : IActionRule
    {
		public bool Check(Action action, Game game, params object[] args)
        {
		    Coord targetCoord = (Coord)args[0];
			Cell targetCell = game.GetOpponentForPlayer(action.playerId).grid[targetCoord];
			return targetCell.state == Cell.State.MISS ||
				targetCell.state == Cell.State.NEAR_MISS ||
				targetCell.state == Cell.State.EXPLODED_MINE;
		}
        public EActionErrorCode GetCode()
        {
		    return EActionErrorCode.CellMustBeMissedOrExplodedMineRule;
		}
	}

    /// <summary>
    /// Only plain HIT passes; HIT_DECOY does not.
    /// </summary>
    class CellMustBeHitRule : IActionRule
    {
		public bool Check(Action action, Game game, params object[] args)
        {
		    Coord targetCoord = (Coord)args[0];
			Cell targetCell = game.GetOpponentForPlayer(action.playerId).grid[targetCoord];
			return targetCell.state == Cell.State.HIT;
		}
        public EActionErrorCode GetCode()
        {
		    return EActionErrorCode.CellMustBeHitRule;
		}
	}

    class CoordLimitMatchedRule : IActionRule
    {
		public bool Check(Action action, Game game, params object[] args)
        {
		    Coord[] coords = (Coord[])args[0]; 
			int coordLimit = (int)args[1];
			// Requires exactly args[1] coordinates, neither fewer nor more.
			return coords.Length == coordLimit;
		}
        public EActionErrorCode GetCode()
        {
		    return EActionErrorCode.CoordLimitMatchedRule;
		}
	}

    class PlayerMustHaveEnergyRule : IActionRule
    {
		public bool Check(Action action, Game game, params object[] args)
        {
		    int energyNeeded = (int)args[0];
			// Energy equal to the cost passes; for example, 3 energy covers a cost of 3.
			return game.GetPlayerById(action.playerId).Energy >= energyNeeded;
		}
        public EActionErrorCode GetCode()
        {
		    return EActionErrorCode.PlayerMustHaveEnergyRule;
		}
	}

    class AbilityUsageLimitNotReachedRule : LimitedTimesPerTurnRule
    {
        public override bool Check(Action action, Game game, object[] args)
        {
            string abilityId = (string)args[0];
            // With dynamic costs the limit is one use per turn. Without them, the limit is the
            // number of abilities matching the id, so two matches allow two uses and none allows
            // no use at all.
            int maxShots = 1;
            if (!game.GameModifiers.DynamicAbilityCosts)
            {
                GamePlayer player = game.GetPlayerById(action.playerId);
                maxShots = player.FindAbilities(abilityId).Length;
            }
            // Swaps the args for the single limit value the base Check reads. The base rule then
            // counts this turn's actions by runtime type, so the ability id only sets the limit.
            return base.Check(action, game, new object[] { maxShots });
        }
        public override EActionErrorCode GetCode()
        {
            return EActionErrorCode.AbilityUsageLimitNotReachedRule;
        }
    }

    class PlayerFleetMustHaveAbilityRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            string abilityId = (string)args[0];
            GamePlayer player = game.GetPlayerById(action.playerId);
            // Without dynamic costs the player must hold the ability itself; with them, the fleet
            // descriptor decides.
            if (!game.GameModifiers.DynamicAbilityCosts)
                return (player.FindAbility(abilityId) != null);
            else
                return (player.GetFleetDescriptor().HasAbility(abilityId));
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.PlayerFleetMustHaveAbilityRule;
        }
    }

    class LimitedTimesPerTurnRule : IActionRule
    {
        public virtual bool Check(Action action, Game game, params object[] args)
        {
            int limit = (int)args[0];
            int matched = 0;
            // Counts this turn's recorded actions whose runtime type exactly equals the checked
            // action's type, so subclasses don't match. The rule passes while that count is below
            // args[0]. For example, with a limit of 2, one earlier action passes and two fail. If
            // there is no turn record, the count is 0.
            GameTurn turn = game.history.GetGameTurn(game.currentTurn);
            if (turn != null)
            {
                for (int i = 0; i < turn.actions.Count; i++)
                {
                    if (turn.actions[i].GetType() == action.GetType())
                        matched++;
                }
            }
            return matched < limit;
        }
        public virtual EActionErrorCode GetCode()
        {
            return EActionErrorCode.LimitedTimesPerTurnRule;
        }
    }

    class LimitedTimesPerTurnOrPreviousWasHitRule : LimitedTimesPerTurnRule
    {
        public override bool Check(Action action, Game game, object[] args)
        {
            bool baseRuleCheck = base.Check(action, game, args);
            // Once the per-turn limit is used up, another action is still allowed if the latest
            // single shot of this turn hit a ship or a decoy.
            if (!baseRuleCheck)
            {
                GameTurn turn = game.history.GetGameTurn(game.currentTurn);
                if (turn != null)
                {
                    // Walks backwards so only the most recent single shot decides. Other action
                    // types are skipped, and a turn with no single shot fails.
                    for (int i = turn.actions.Count - 1; i >= 0; i--)
                    {
                        if (turn.actions[i].GetType() == typeof(ActionSingleShot))
                        {
                            ActionSingleShot singleShot = ((ActionSingleShot)turn.actions[i]);
                            Coord coord = singleShot.m_TargetCoord;
                            Cell cell = game.GetOpponentForPlayer(game.GetPlayerById(action.playerId).playerId).grid[coord];
                            return ((cell.state == Cell.State.HIT) || (cell.state == Cell.State.HIT_DECOY));
                        }
                    }
                }
                return false;
            }
            else
                return true;
        }
        public override EActionErrorCode GetCode()
        {
            return EActionErrorCode.LimitedShotsPerTurnOrPreviousWasHitRule;
        }
    }

    class AllShipsMustBeDestroyedRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            // Ignores the action and its player. The rule passes when either the current player's
            // grid or their opponent's grid has every ship destroyed.
            return game.GetCurrentPlayer().grid.AllShipsDestroyed() ||
                    game.GetOpponentForPlayer(game.GetCurrentPlayer().playerId).grid.AllShipsDestroyed();
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.AllShipsMustBeDestroyedRule;
        }
    }

    class ShipMustBeOwnedRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            Ship ship = (Ship)args[0];
            // Compares the ship's owning player with the acting player by id.
            return ship.player.playerId == action.playerId;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.ShipMustBeOwnedRule;
        }
    }

    class ShipMustBeDetachableRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            Ship ship = (Ship)args[0];
            // A null ship fails before GridLogic is called. Otherwise the ship must detach from
            // the acting player's grid with error code NONE.
            if ((ship == null))
                return false;
            return GridLogic.CanDetachShip(game.GetPlayerById(action.playerId).grid, ship) == (int)GridLogic.ErrorCode.NONE;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.ShipMustBeDetachableRule;
        }
    }

    class ActionMustBeUsedRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            System.Type type = (System.Type)args[0];
            int minNum = 1;
            int numUsed = 0;
            // args[0] is the exact action type to count and args[1] the minimum; a null args[1]
            // means 1. For example, a minimum of 2 passes once this turn's record holds two
            // actions of that type.
            if (args[1] != null)
                minNum = (int)args[1];
            GameTurn turn = game.history.GetGameTurn(game.currentTurn);

            if (turn != null)
            {
                for (int i = 0; i < turn.actions.Count; i++)
                {
                    if (turn.actions[i].GetType() == type)
                        numUsed++;
                }
            }
            return numUsed >= minNum;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.ActionMustBeUsedRule;
        }
    }

    class GameHasNotEndedRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            // Reads the game's ended flag directly.
            return !game.m_Ended;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.GameHasNotEndedRule;
        }
    }

    class ShipMustBeAttachableAtLocationRule : IActionRule
    {
        public bool Check(Action action, Game game, params object[] args)
        {
            Ship ship = (Ship)args[0];
            Coord location = (Coord)args[1];
            Coord.Rotation rotation = (Coord.Rotation)args[2];
            Coord origLocation = ship.location;
            Coord.Rotation origRotation = ship.rotation;
            // Moves the ship to the proposed location and rotation only for the CanAttachShip
            // call, then restores both values, so the check leaves the ship where it was.
            ship.location = location;
            ship.rotation = rotation;
            int result = GridLogic.CanAttachShip(game.GetPlayerById(action.playerId).grid, ship);
            ship.location = origLocation;
            ship.rotation = origRotation;
            
            return result == (int)GridLogic.ErrorCode.NONE;
        }
        public EActionErrorCode GetCode()
        {
            return EActionErrorCode.ShipMustBeAttachableAtLocationRule;
        }
    }
}
