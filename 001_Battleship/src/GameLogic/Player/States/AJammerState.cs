/*
 * AI state for the Jammer ability, which takes no target: Enter resets the exit flag and submits
 * the jammer action at once, and Update only reports whether that succeeded. A rejected action
 * leaves the flag false and Update does not retry it, so the state then ends only through Cancel
 * or Exit.
 */
using System;
using Battleship.Data;
using Battleship.Data.Logic;

namespace Battleship.GameLogic.Player.States {
  public class AJammerState : PlayerState {
    bool m_Exit;

    public AJammerState(Game game, GamePlayer player) : base(game, player) { }

    // --------------------------------------------------
    public override void Enter() {
      base.Enter();
      m_Exit = false;
      // Accept runs inside Enter, so the action is attempted once per entry, before any Update.
      Accept();
    }

    public override bool Update() {
      return m_Exit;
    }

    // --------------------------------------------------
    public override void Accept() {
      Data.Ability abilityUsed = m_Player.FindAbility(Data.Action.ActionJammer.TYPE_ID);
      Data.Action.ActionJammer action = new Data.Action.ActionJammer(m_Player.playerId, abilityUsed);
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
      return "Jammer: Will block all your opponent's abilities for one turn";
    }
  }
}
