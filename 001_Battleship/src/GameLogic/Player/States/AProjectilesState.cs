/*
 * AI state for the Projectiles ability. On the first Update it builds the action, has it generate
 * its own projectiles from the game, and executes it. m_Accepted blocks a second attempt, so a
 * rejected action is not retried and the state then leaves only through Cancel or Exit. Success
 * sets the exit flag that Update returns.
 */
using System;
using Battleship.Data;
using Battleship.Data.Logic;

namespace Battleship.GameLogic.Player.States {
  public class AProjectilesState : PlayerState {
    bool m_Accepted;
    bool m_Exit;

    public AProjectilesState(Game game, GamePlayer player) : base(game, player) { }

    // --------------------------------------------------
    public override void Enter() {
      base.Enter();
      m_Exit = false;
      m_Accepted = false;
      
      Grid attackGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
    }

    public override bool Update() {
      // Accept sets m_Accepted before executing, so even a failed call counts as the single
      // attempt for this entry.
      if(!m_Accepted) Accept();
      return m_Exit;
    }

    // --------------------------------------------------
    public override void Accept() {
      m_Accepted = true;
      Data.Ability abilityUsed = m_Player.FindAbility(Data.Action.ActionProjectiles.TYPE_ID);
      Data.Action.ActionProjectiles action = new Data.Action.ActionProjectiles(m_Player.playerId, abilityUsed);
      action.GenerateProjectiles(m_Game);
      Data.Action.EActionErrorCode res = m_Game.ExecuteAction(action);
      if(res == Data.Action.EActionErrorCode.NoError) {
        Exit();
      }
    }

    // --------------------------------------------------
    public override bool IsAcceptAvailable() { return !m_Exit; }
    public override bool IsCancelAvailable() { return true; }

    // --------------------------------------------------
    public override void Cancel() {
      Exit ();
    }

    // --------------------------------------------------
    public override void Exit() {
      m_Exit = true;
    }

    public override string GetInstructions() {
      return "Projectiles: 6 random cells will be attacked";
    }
  }
}
