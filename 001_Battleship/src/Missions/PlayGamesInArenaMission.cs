/*
 * Counts finished games played in one arena. It keeps an arena already in the props, or draws one
 * at random from those owned or needing no purchase.
 */
using System.Collections.Generic;
using FENLEREN.Debugging;
using FENLEREN.Purchasing;
using UnityEngine;

namespace Battleship.Missions
{
    public class PlayGamesInArenaMission : MissionObjective
    {
        public PlayGamesInArenaMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 2;
            m_TargetValue = n + (pool * n);
            // Reusing the stored arena keeps a restored mission pointing at the same arena.
            if (!string.IsNullOrEmpty(props.arena))
            {
                m_Props.arena = props.arena;
            }
            else
            {
                string[] arenas = Data.DataStore.ListPossibleArenas();
                List<string> comList = new List<string>();
                foreach (string item in arenas)
                {
                    // Product ids are built as arena_ plus the lower-cased arena name.
                    ProductMetadata metaData = IAPController.Instance.GetProductMetadata("arena_" + item.ToLower());
                    if (metaData == null || IAPController.Instance.IsOwned(metaData))
                    {
                        comList.Add(item);
                    }
                }
                string chosenCom = "CLA";
                // Redraws while the pick equals CLA. The int overload of Random.Range never
                // returns comList.Count.
                while (chosenCom == "CLA")
                {
                    int randIndx = UnityEngine.Random.Range(0, comList.Count);
                    chosenCom = comList[randIndx];
                }
                m_Props.arena = chosenCom;
            }
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new PlayInArenaRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            m_CurrentValue++;
        }

        public override string ToString()
        {
            // Unlike the commander mission, the arena name goes into the translation key without
            // any case change.
            return string.Format(Utils.GetTranslation("Missions/Text/Mission20"), m_TargetValue.ToString(), Utils.GetTranslation("General/Arena/" + m_Props.arena));
        }
    }
}
