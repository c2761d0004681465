/*
 * Decides which ability an AI uses on a turn according to its spending persona. The constructor
 * fixes three chances by persona: using a special ability, using the preferred core ability, and
 * using another core ability, with Hoarder lower than Spender in each. Sonar, Mine and Bomb form
 * the core set, and any other available special action counts as special. ChoosePersonaAction
 * tries a special first, then the preferred core if it is affordable, otherwise another affordable
 * core, and falls back to SingleShot. Affordability is AIPlayerLogic.IsStateAvailable reporting no
 * error.
 */
using System;
using System.Collections.Generic;
using FENLEREN.Debugging;
using Battleship.Data;
using Battleship.Audio;

namespace Battleship.GameLogic.Player.AI
{
    public class AbilityPersona
    {
        public enum EAbilityPersona
        {
            Spender,
            Hoarder,
            Count
        }

        /// <summary>
        /// NumStates stands for "no preferred core ability", and _CanAffordPrefAbility treats that
        /// as unaffordable.
        /// </summary>
        private GamePlayer.EState m_PrefCoreAbility;
        private GamePlayer.EState[] m_CoreAbilities;

        /// <summary>
        /// Chances in the range 0 to 1, each compared against a fresh Random.Range(0, 1) roll.
        /// </summary>
        private float m_UsePrefPercentage;
        private float m_UseCorePercentage;
        private float m_UseSpecialPercentage;

        private AIPlayerLogic m_Logic;
        private EAbilityPersona m_Persona;

        public AbilityPersona(EAbilityPersona persona, AIPlayerLogic logic, GamePlayer.EState prefAbility)
        {           
            m_Persona = persona;
            m_Logic = logic;
            m_PrefCoreAbility = prefAbility;
            m_CoreAbilities = new GamePlayer.EState[]{GamePlayer.EState.Sonar, GamePlayer.EState.Mine, GamePlayer.EState.Bomb};

            switch (m_Persona)
            {
                case EAbilityPersona.Hoarder:
                    m_UsePrefPercentage = 0.25f;
                    m_UseCorePercentage = 0.1f;
                    m_UseSpecialPercentage = 0.5f;
                    break;
                case EAbilityPersona.Spender:
                    m_UsePrefPercentage = 0.8f;
                    m_UseCorePercentage = 0.55f;
                    m_UseSpecialPercentage = 0.85f;
                    break;
                default:
                    // With every chance at 0, no roll can be below it, so this persona always
                    // falls back to SingleShot.
                    m_UsePrefPercentage = 0f;
                    m_UseCorePercentage = 0f;
                    m_UseSpecialPercentage = 0f;
                    break;
            }
        }

        /// <summary>
        /// One roll against cumulative bounds 0.4, 0.6 and 0.8: for example, f = 0.55 gives Sonar,
        /// and 40% of rolls give NumStates, meaning no preference.
        /// </summary>
        public static GamePlayer.EState GetRandomPrefAbility()
        {
            //table is always at 40-20-20-20
            float f = UnityEngine.Random.Range(0.0f, 1.0f);
            if(f < 0.4f)
                return GamePlayer.EState.NumStates;
            else if(f < 0.6f)
                return GamePlayer.EState.Sonar;
            else if(f < 0.8f)
                return GamePlayer.EState.Mine;
            else
                return GamePlayer.EState.Bomb;
        }

        private void _SetPreferredAbility()
        {
            //table is always at 40-20-20-20
            float f = UnityEngine.Random.Range(0.0f, 1.0f);
            // Same 40-20-20-20 table as GetRandomPrefAbility, stored into the field instead of
            // returned.
            if(f < 0.4f)
                m_PrefCoreAbility = GamePlayer.EState.NumStates;
            else if(f < 0.6f)
                m_PrefCoreAbility = GamePlayer.EState.Sonar;
            else if(f < 0.8f)
                m_PrefCoreAbility = GamePlayer.EState.Mine;
            else
                m_PrefCoreAbility = GamePlayer.EState.Bomb;
        }


        public GamePlayer.EState ChoosePersonaAction(bool isHunt)
        {
            List<GamePlayer.EState> allSpecialAbilities = m_Logic.GetAvailableSpecialActions();
            // Removing the three core abilities leaves only special actions in the list.
            for(int i = 0; i < 3; ++i)
            {
                M.Log("AI.AbilityPersona", "remove " + m_CoreAbilities[i]);
                allSpecialAbilities.Remove(m_CoreAbilities[i]);
            }

            //roll special ability chance
            if(allSpecialAbilities.Count > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < m_UseSpecialPercentage)
            {
                int index = UnityEngine.Random.Range(0, allSpecialAbilities.Count);
                return allSpecialAbilities[index];
            }
            else if(_CanAffordPrefAbility())
            {
                //roll pref ability chance
                if(UnityEngine.Random.Range(0.0f, 1.0f) < m_UsePrefPercentage)
                    return m_PrefCoreAbility;
            }
            else
            {
                GamePlayer.EState ability;
                if(_CanAffordOtherCoreAbility(isHunt, out ability))
                {

                    //roll other ability chance
                    float rand = UnityEngine.Random.Range(0.0f, 1.0f);
                    if(rand < m_UseCorePercentage)
                        return ability;
                }
            }

            return GamePlayer.EState.SingleShot;
        }

        private bool _CanAffordPrefAbility()
        {
            if(m_PrefCoreAbility == GamePlayer.EState.NumStates)
                return false;
            // EStateTransitionErrorCode.None means the state can be entered now, which this code
            // treats as affordable.
            bool canAfford = m_Logic.IsStateAvailable(m_PrefCoreAbility) == Rules.EStateTransitionErrorCode.None;
            M.Log("AI.HuntPersona", "can afford pref ability: " + m_PrefCoreAbility + " " + canAfford);
            return canAfford;
        }

        private bool _CanAffordOtherCoreAbility(bool isHunt, out GamePlayer.EState randAbility)
        {
            randAbility = GamePlayer.EState.NumStates;
            List<GamePlayer.EState> others = new List<GamePlayer.EState>();

            //get affordable cores that are not pref ability
            for(int i = 0; i < 3; ++i)
            {
                if(m_CoreAbilities[i] != m_PrefCoreAbility 
                && m_Logic.IsStateAvailable(m_CoreAbilities[i]) == 0)
                {
                    M.Log("AI.HuntPersona", "can afford core ability: " + m_CoreAbilities[i] + " true");
                    others.Add(m_CoreAbilities[i]);
                }
            }

            // It returns true when at least one other core ability is affordable; none gives
            // false.
            if(others.Count > 0)
            {
                float rand = UnityEngine.Random.Range(0.0f, 1.0f);
                //this part differentiates between hunt and target
                if(isHunt && others.Contains(GamePlayer.EState.Bomb) && rand < 0.5f)
                {
                    randAbility = GamePlayer.EState.Bomb;
                    return true;
                }

                int index = UnityEngine.Random.Range(0, others.Count);
                randAbility = others[index];
                return true;
            }
            return false;
        }

    }
}
