/*
 * Supplies values for localization parameters that describe the local player's abilities, and
 * registers itself with the localization manager while enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Battleship.Data;

namespace Battleship.LocalizationUtils
{
    public class AbilityLocalizationParameters : MonoBehaviour, ILocalizationParamsManager
    {
        string ILocalizationParamsManager.GetParameterValue(string ParamName)
        {
            // Only names shaped like Ability.id.Accuracy or Ability.id.Range are answered;
            // example: Ability.A.Range with area 2 and 3 gives [2,3]. Any other name, or a missing
            // game, player or ability, yields null.
            var abilityParams = ParamName.Split('.');

            if(abilityParams[0] == "Ability" && abilityParams.Length == 3)
            {
                var game = GameController.Instance.GetGame();
                if(game != null)
                {
                    var player = game.GetLocalPlayer();
                    if(player != null)
                    {
                        var ability = player.FindAbility(abilityParams[1]);
                        if(ability != null)
                        {
                            if (abilityParams[2] == "Accuracy")
                            {
                                return ability.accuracy.ToString();
                            }
                            else if(abilityParams[2] == "Range")
                            {
                                return string.Format("[{0},{1}]", ability.area[0], ability.area[1]);
                            }
                        }
                    }
                }
            }

            return null;
        }


        public void OnEnable()
        {
            // The guard keeps this manager from being added twice; relocalizing every text lets
            // texts already on screen pick up the values it supplies.
            if (!LocalizationManager.ParamManagers.Contains(this))
            {
                LocalizationManager.ParamManagers.Add(this);
                LocalizationManager.LocalizeAll(true);
            }
        }

        public void OnDisable()
        {
            // Unregistering on disable stops parameter lookups from reaching this component while
            // it is disabled.
            LocalizationManager.ParamManagers.Remove(this);
        }
    }
}
