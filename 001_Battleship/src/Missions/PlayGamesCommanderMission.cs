/*
 * Counts finished games played with one commander. It uses the commander already in the props, or
 * one drawn at random from those the player can use.
 */
using System.Collections.Generic;
using FENLEREN.Debugging;
using FENLEREN.Purchasing;
using UnityEngine;

namespace Battleship.Missions
{
    public class PlayGamesCommanderMission : MissionObjective
    {
        public PlayGamesCommanderMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 2;
            m_TargetValue = n + (pool * n);
            // A commander already set, for example when a saved mission is rebuilt, is kept so the
            // mission does not change.
            if (!string.IsNullOrEmpty(props.commander))
            {
                m_Props.commander = props.commander;
            }
            else
            {
                string[] commanders = Data.DataStore.ListPossibleCommanders();
                List<string> comList = new List<string>();
                foreach (string item in commanders)
                {
                    ProductMetadata metaData = IAPController.Instance.GetProductMetadata("commander_" + item.ToLower());
                    // A commander counts as usable when it has no product metadata or when its
                    // product is owned.
                    if (metaData == null || IAPController.Instance.IsOwned(metaData))
                    {
                        comList.Add(item);
                    }
                }
                string chosenCom = "CLA";
                // Redraws while the pick equals CLA. The int overload of Random.Range excludes its
                // upper bound, so indices stay inside the list.
                while (chosenCom == "CLA")
                {
                    int randIndx = UnityEngine.Random.Range(0, comList.Count);
                    chosenCom = comList[randIndx];
                }
                m_Props.commander = chosenCom;
            }
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new PlayWithCommanderRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            m_CurrentValue++;
        }

        public override string ToString()
        {
            // The commander name is upper-cased to build the translation key.
            return string.Format(Utils.GetTranslation("Missions/Text/Mission16"), m_TargetValue.ToString(), Utils.GetTranslation("General/Commander/" + m_Props.commander.ToUpper()));
        }
    }
}
