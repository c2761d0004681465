/*
 * AI state that fires one ordinary shot. On the first Update it asks the AI logic for a target in
 * the single-shot state and executes a single-shot action at that cell. Update returns true once
 * the game accepts the shot. m_Thinking is set before firing, so a rejected shot is not retried
 * until Enter or Exit resets both flags.
 */
using FENLEREN.Debugging;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;

namespace Battleship.GameLogic.Player.States {

  // --------------------------------------------------
  // this class just needs to ACTUALLY FIRE at probable cells
  public class ASingleShotState : PlayerState {
    bool m_Thinking;
    AIPlayerLogic m_Logic;

    bool m_HasFired;

    // --------------------------------------------------
    public ASingleShotState(Game game, GamePlayer player) : base(game, player) {
      // The as cast leaves m_Logic null when the player's logic is not an AIPlayerLogic.
      m_Logic = player.Logic as AIPlayerLogic;
      m_Game = game;
    }

    // --------------------------------------------------
    public override void Enter() {
      base.Enter();
      M.Log("AI.SingleShotState", "Enter");

      m_Thinking = false;
      m_HasFired = false;
    }

    // --------------------------------------------------
    public override bool Update() {
      if (!m_HasFired && !m_Thinking) {
        M.Log("AI.SingleShotState", "Update");
        m_Thinking = true;
        _FireAtProbableCell();
      }
      return m_HasFired;
    }

    void _FireAtProbableCell() {
      M.Log("AI.SingleShotState", "_FireAtProbableCell");
      // Target choice is left to the AI logic; this state only turns the cell into an action.
      Cell targetCell = m_Logic.GetTargetCell(GamePlayer.EState.SingleShot);
      Coord targetCoord = targetCell.id;
      M.Log("AI.SingleShotState", "got target to fire at: " + targetCoord);
      ActionSingleShot action = new ActionSingleShot(m_Player.playerId, targetCoord);
      EActionErrorCode r = m_Game.ExecuteAction(action);
      if(r == EActionErrorCode.NoError) {
        M.Log("AI.SingleShotState", "AI firing at " + action.ToString());
        m_HasFired = true;
      }
    }

    // --------------------------------------------------
    public override void Exit() {
      M.Log("AI.SingleShotState", "Exit");
      m_Thinking = false;
      m_HasFired = false;
    }
  }
}
