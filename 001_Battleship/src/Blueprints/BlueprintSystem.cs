/*
 * Draws random blueprint pieces for a crate. GenerateBlueprintPieces first collects the blueprint
 * ids reachable for one commander, or for every available commander except "CLA" when asked for
 * "all", to cap how many pieces can be drawn. It then repeatedly picks a commander, a rarity from
 * the crate's probability table and a blueprint of that rarity from that commander's fleet,
 * skipping repeats unless duplicates are allowed. Fleet data is fetched through
 * DataStore.LoadFleetDesc each time it is needed.
 */
using System;
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Descriptor;
using FENLEREN.Debugging;
using Random = UnityEngine.Random;
namespace Battleship.Blueprints
{
    public class BlueprintSystem
    {
        public static List<Blueprint> GenerateBlueprintPieces( Crates.CrateMetadata metadata , string commander, bool validDuplicates = false )
        {
            List<Blueprint> pieces = new List<Blueprint>();
            int pieceAmount = metadata.numPieces;
            List<string> excludedCommanders = new List<string>();
            // "CLA" is left out only when drawing across all commanders; asking for it by name
            // still works.
            excludedCommanders.Add( "CLA" );
            // Loops until the requested count is reached, capped by the pieces that can be drawn:
            // none from an empty pool, and each one once without validDuplicates.
            HashSet<string> pool = new HashSet<string>();
            foreach ( string c in (commander != "all") ? new string[] { commander } : Utils.GetAvailableCommanders() )
            {
                if ( commander != "all" || !excludedCommanders.Contains( c ) )
                {
                    GetAllBlueprintsCommander( c ).ForEach( bp => pool.Add( bp.id ) );
                }
            }
            // Example: a 5-piece crate for a commander with 3 blueprints yields 3 distinct pieces.
            // With validDuplicates it stays at 5, unless the pool is empty, in which case it drops
            // to 0 and the result is empty.
            if ( !validDuplicates || pool.Count == 0 )
            {
                pieceAmount = Math.Min( pieceAmount , pool.Count );
            }
            while ( pieceAmount > 0 )
            {
                // With "all", each piece may come from a different commander.
                string randomCommander = (commander != "all") ? commander : _GetRandomCommander( excludedCommanders );
                Blueprint randomBlueprint = _GetRandomBlueprint( metadata , randomCommander );
                // A draw whose rarity has no piece in that fleet returns null and the loop simply
                // tries again.
                if ( randomBlueprint != null )
                {
                    // We want to prevent duplicates if possible (unless a special case)
                    if ( validDuplicates || !pieces.Exists( bp => bp.id == randomBlueprint.id ) )
                    {
                        pieces.Add(randomBlueprint);
                        pieceAmount--;
                    }
                }
            }
            return pieces;
        }

        /// <summary>
        /// Redraws recursively until a commander outside exclude comes up; each call is an
        /// independent uniform pick.
        /// </summary>
        private static string _GetRandomCommander( List<string> exclude )
        {
            string[] availableCommanders = Utils.GetAvailableCommanders();
            int randomIndex = Random.Range( 0 , availableCommanders.Length );
            string commander = availableCommanders[randomIndex];
            if ( exclude.Contains( commander ) )
            {
                return _GetRandomCommander( exclude );
            }

            return commander;
        }

        /// <summary>
        /// Gathers every blueprint of every ship in the commander's fleet, skipping a fleet or ship
        /// without blueprint data; the list is empty rather than null when nothing is found.
        /// </summary>
        public static List<Blueprint> GetAllBlueprintsCommander( string commander )
        {
            List<Blueprint> blueprints = new List<Blueprint>();
            FleetDesc fleetDesc = DataStore.LoadFleetDesc( commander );
            if ( fleetDesc.blueprints != null )
            {
                foreach ( ShipDesc ship in fleetDesc.blueprints )
                {
                    if ( ship.blueprints != null )
                    {
                        blueprints.AddRange( ship.blueprints.list );
                    }
                }
            }
            return blueprints;
        }

        /// <summary>
        /// The commander is the first three characters of shipId as given, while ship ids are
        /// compared lower-cased; ids shorter than three characters make Substring throw. Returns
        /// that ship's list, or null when no ship matches.
        /// </summary>
        public static Blueprint[] GetShipBlueprints( string shipId )
        {
            string commander = shipId.Substring( 0 , 3 );
            FleetDesc fleetDesc = DataStore.LoadFleetDesc( commander );
            ShipDesc[] ships = fleetDesc.blueprints;

            shipId = shipId.ToLower();

            foreach ( ShipDesc ship in ships )
            {
                if ( ship.id == shipId )
                {
                    return ship.blueprints.list;
                }
            }

            return null;
        }

        /// <summary>
        /// Null when the fleet has no blueprint data or no blueprint of the drawn rarity.
        /// </summary>
        private static Blueprint _GetRandomBlueprint( Crates.CrateMetadata metadata , string commander )
        {
            M.Log( typeof(BlueprintSystem).Name , "_GetRandomBlueprint: " + metadata.crateType + " " + commander );

            FleetDesc fleetDesc = DataStore.LoadFleetDesc( commander );
            if ( fleetDesc.blueprints != null )
            {
                Blueprint.RARITY randomRarity = _GetRandomBlueprintRarity( metadata.probabilities );

                Blueprint randomBlueprint = _GetBPPieceWithGivenRarity( randomRarity , fleetDesc.blueprints );
                return randomBlueprint;
            }

            return null;
        }

        private static Blueprint _GetBPPieceWithGivenRarity( Blueprint.RARITY rarity , ShipDesc[] ships )
        {
            List<Blueprint> bpWithGivenRarity = new List<Blueprint>();
            foreach ( ShipDesc ship in ships )
            {
                Blueprint[] bps = ship.blueprints.list;
                foreach ( var bp in bps )
                {
                    if ( bp.rarity == rarity )
                    {
                        bpWithGivenRarity.Add( bp );
                    }
                }
            }

            // An empty list for this rarity yields null.
            if ( bpWithGivenRarity.Count == 0 ) return null;
            int randomId = Random.Range( 0 , bpWithGivenRarity.Count );
            return bpWithGivenRarity[randomId];
        }

        /// <summary>
        /// Walks the cumulative probabilities and returns the first rarity whose running total
        /// reaches the draw. Example: with {0.6, 0.3, 0.1} and a draw of 0.75, 0.6 is passed and
        /// 0.9 ≥ 0.75, so index 1. If the totals never reach the draw, index 0 is returned.
        /// </summary>
        private static Blueprint.RARITY _GetRandomBlueprintRarity( float[] probabilities )
        {
            float randomN = Random.Range( 0f , 1f );
            int idRarity = 0;

            float acc = 0f;
            for ( int i = 0 ; i < probabilities.Length ; i++ )
            {
                float tmp = probabilities[i] + acc;
                if ( randomN <= tmp )
                {
                    idRarity = i;
                    break;
                }
                acc = tmp;
            }
            
            return (Blueprint.RARITY)idRarity;
        }

    }
}
