/*
 * Opens crates. Crate definitions are loaded once, on the first OpenCrate call, into a map keyed
 * by crate type. Each opening draws blueprint pieces from that crate's definition for the given
 * commander and hands them to the user, returning whatever the user's reward call returns.
 */
using Battleship.Blueprints;
using Battleship.Data;
using FENLEREN.Debugging;
using System.Collections.Generic;
using UnityEngine;

namespace Battleship.Crates
{
    public static class CrateSystem
    {
        static private Dictionary<ECRATE, CrateMetadata> m_CrateMetadata;
        static bool m_Loaded = false;
        private static void _LoadCrateMetadata()
        {
            M.Log(typeof(CrateSystem).Name, "_LoadCrateMetadata");

            m_CrateMetadata = new Dictionary<ECRATE, CrateMetadata>();
            var files = Resources.LoadAll<CrateMetadata>("Crates");
            // Iterates every CrateMetadata object in memory, including those just loaded from
            // Resources/Crates; two assets with the same crate type make Add throw an
            // ArgumentException.
            foreach (CrateMetadata crate in Resources.FindObjectsOfTypeAll(typeof(CrateMetadata)))
            {
                crate.Print();
                m_CrateMetadata.Add(crate.crateType, crate);
            }
            m_Loaded = true;
        }

        public static object OpenCrate(ECRATE crateType, string commander = "all")
        {
            M.Log(typeof(CrateSystem).Name, "OpenCrate: " + crateType + " # " + commander);

            if (!m_Loaded)
            {
                _LoadCrateMetadata();
            }

            // An unknown crate type throws KeyNotFoundException.
            CrateMetadata metadata = m_CrateMetadata[crateType];
            List<Data.Descriptor.Blueprint> pieces = BlueprintSystem.GenerateBlueprintPieces(metadata, commander);
            object itemsRewarded =  AppController.Instance.User.RewardBlueprintPieces(pieces);
            return itemsRewarded;
        }
    }
}
