/*
 * Fills a container with one entry per distinct ability found across the given ship descriptors,
 * in the order each is first seen. The four-argument Init builds AbilityCost rows showing either
 * the static or the dynamic cost, and keeps them for later lookup and cost updates. The
 * one-argument Init builds plain icon-and-name rows from a separate prefab with no cost shown.
 * Each Init first destroys only the rows made by its own earlier call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENLEREN.Debugging;
using Battleship.Data;
using Battleship.Data.Logic;
using Battleship.Data.Descriptor;
using Battleship.View.Deploy;
using TMPro;

namespace Battleship.UI
{
    public class AbilitiesCostPanel : MonoBehaviour
    {
        [SerializeField]
        private AbilityCost m_AbilityCostPrefab;

        [SerializeField]
        private Transform m_AbilityNoCostPrefab;

        [SerializeField]
        private Transform m_AbilityCostContainer;

        /// <summary>
        /// Created by _ClearEntries on the first costed Init, so it stays null until that Init has
        /// run.
        /// </summary>
        private List<AbilityCost> m_Entries;

        private List<Transform> m_EntriesNoCost;

        private ShipDesc[] m_Ships;

        private GamePlayer m_Player;

        private bool m_DynamicCost;

        public void Init(ShipDesc[] ships, GamePlayer player, bool dynamicCost = false)
        {
            m_Ships = ships;
            m_Player = player;
            m_DynamicCost = dynamicCost;

            // Ability ids already seen in this call; two ships sharing ability "X" produce a
            // single row.
            var added = new List<string>();
            _ClearEntries();
            for (int i = 0; i < m_Ships.Length; ++i)
            {
                foreach(var ability in m_Ships[i].abilities)
                {
                    if (!added.Contains(ability.id))
                    {
                        added.Add(ability.id);
                        m_Entries.Add(_CreateEntry(ability));
                    }
                }
            }
        }

        /// <summary>
        /// Builds only the no-cost rows, needs no player, and leaves m_Entries untouched.
        /// </summary>
        public void Init(ShipDesc[] ships)
        {
            m_Ships = ships;

            var added = new List<string>();
            _ClearEntriesNoCost();
            for (int i = 0; i < m_Ships.Length; ++i)
            {
                foreach (var ability in m_Ships[i].abilities)
                {
                    if (!added.Contains(ability.id))
                    {
                        added.Add(ability.id);
                        var newNoCost = Instantiate(m_AbilityNoCostPrefab, m_AbilityCostContainer);
                        var sprite = ResourceManager.LoadAbilityTexture(string.Format("Icon{0}", ability.id));
                        // The prefab must have children named AbilityIcon and AbilityName, because
                        // they are looked up by name.
                        newNoCost.Find("AbilityIcon").GetComponent<Image>().sprite = sprite;
                        newNoCost.Find("AbilityName").GetComponent<TextMeshProUGUI>().text = Utils.GetTranslation($"General/Ability/{ability.name}");
                        m_EntriesNoCost.Add(newNoCost);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the displayed cost of every ability carried by the ship in the clicked slot.
        /// </summary>
        private void _OnSlotClickedEvent(UIPlayerShipSlot obj)
        {
            var abilities = obj.shipDesc.abilities;
            for (int i = 0; i < abilities.Length; ++i)
            {
                _UpdateCostsForAbility(abilities[i]);
            }
        }

        /// <summary>
        /// Returns one item per input ability, in the same order. List.Find yields null when no row
        /// has that id, so the result can contain nulls, and a repeated ability repeats the same
        /// row.
        /// </summary>
        public List<AbilityCost> GetAbilityCostsByIds(AbilityDesc[] abilities)
        {
            var res = new List<AbilityCost>();
            foreach (var ability in abilities)
            {
                var entry = m_Entries.Find((e) =>
                {
                    return e.AbilityId == ability.id;
                });
                res.Add(entry);
            }
            return res;
        }

        private void _UpdateCostsForAbility(AbilityDesc ability)
        {
            for(int idx = 0; idx < m_Entries.Count; ++idx)
            {
                if (m_Entries[idx].AbilityId == ability.id)
                {
                    // Example: a base cost of 5 with two of the player's ships carrying the
                    // ability shows 3. The base is always ability.cost, even when dynamic cost was
                    // chosen in Init.
                    var cost = ability.cost - m_Player.FindShipsWithAbility(ability.id).Length;

                    m_Entries[idx].UpdateCost(cost.ToString());
                }
            }
        }

        private AbilityCost _CreateEntry(AbilityDesc ability)
        {
            var res = Instantiate(m_AbilityCostPrefab, m_AbilityCostContainer);
            // No icon is passed. The regular cost shown is dynamicCost or cost, depending on the
            // flag given to Init.
            res.Init(ability.id, ability.name, null, m_DynamicCost ? ability.dynamicCost.ToString() : ability.cost.ToString());
            return res;
        }

        private void _ClearEntries()
        {
            // The GameObjects are destroyed before the list is cleared, so old rows do not stay in
            // the container.
            if (m_Entries != null)
            {
                for (int i = 0; i < m_Entries.Count; ++i)
                {
                    Destroy(m_Entries[i].gameObject);
                }
                m_Entries.Clear();
            }
            else
            {
                m_Entries = new List<AbilityCost>();
            }
        }

        private void _ClearEntriesNoCost()
        {
            if (m_EntriesNoCost != null)
            {
                for (int i = 0; i < m_EntriesNoCost.Count; ++i)
                {
                    Destroy(m_EntriesNoCost[i].gameObject);
                }
                m_EntriesNoCost.Clear();
            }
            else
            {
                m_EntriesNoCost = new List<Transform>();
            }
        }
    }
}
