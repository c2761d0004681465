using System;
using System.Collections.Generic;
using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
    /// <summary>
    /// Base of every action. ActionFactory first reads an action's JSON as a plain GameAction to
    /// find its type, so this class is not abstract. Subclasses build their rules, check them with
    /// CanDo, apply their effect in Do and call base.Do last, which records the action in the
    /// history and runs the consequences chained to it (ActionUtils.AttackCell chains them).
    /// </summary>
    [Serializable]
    public class GameAction
    {
        public string type;
        public string playerId;

        [NonSerialized]
        protected List<GameRule> m_Rules = new List<GameRule>();

        [NonSerialized]
        private List<GameAction> m_ChainedActions = new List<GameAction>();

        public GameAction()
        {
        }

        public GameAction(string typeId, string playerId)
        {
            this.type = typeId;
            this.playerId = playerId;
        }

        public virtual void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
        }

        /// <summary>
        /// Returns NoError, or the code of the first rule that fails.
        /// </summary>
        public EActionErrorCode CanDo(Game game)
        {
            BuildRules(game);
            for (int i = 0; i < m_Rules.Count; i++)
            {
                EActionErrorCode code = m_Rules[i].Check(this, game);
                if (code != EActionErrorCode.NoError)
                {
                    return code;
                }
            }
            return EActionErrorCode.NoError;
        }

        public void AddChainedAction(GameAction action)
        {
            if (m_ChainedActions == null)
            {
                m_ChainedActions = new List<GameAction>();
            }
            m_ChainedActions.Add(action);
        }

        public virtual void Do(Game game, bool triggerChainedActions)
        {
            game.RegisterAction(this);

            if (triggerChainedActions && m_ChainedActions != null)
            {
                for (int i = 0; i < m_ChainedActions.Count; i++)
                {
                    game.ExecuteConsequence(m_ChainedActions[i], triggerChainedActions);
                }
            }
        }

        public virtual void Undo(Game game)
        {
            game.UnregisterAction(this);
        }

        /// <summary>
        /// This action followed by its chained consequences (and theirs), in the order they run:
        /// the chain sent to a remote opponent.
        /// </summary>
        public List<GameAction> GetActionsList()
        {
            List<GameAction> list = new List<GameAction>();
            list.Add(this);
            if (m_ChainedActions != null)
            {
                for (int i = 0; i < m_ChainedActions.Count; i++)
                {
                    list.AddRange(m_ChainedActions[i].GetActionsList());
                }
            }
            return list;
        }

        /// <summary>
        /// After loading, the rules and chain (not serialised) start empty.
        /// </summary>
        public void Resolve(Game game)
        {
            m_Rules = new List<GameRule>();
            m_ChainedActions = new List<GameAction>();
        }

        public override string ToString()
        {
            return type;
        }
    }
}
