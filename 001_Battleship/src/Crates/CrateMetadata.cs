/*
 * Crate definition asset holding the crate type, the number of blueprint pieces a crate yields and
 * a probability table whose index is the blueprint rarity, read by the crate and blueprint
 * systems; Print logs these values.
 */
using UnityEngine;

using System;
using System.Text;
using System.Collections.Generic;
using Battleship.Data.Descriptor;
using FENLEREN.Debugging;

using Random = UnityEngine.Random;
using Battleship.Blueprints;

namespace Battleship.Crates
{
    public class CrateMetadata : ScriptableObject
    {
        [SerializeField]
        private ECRATE m_CrateType;

        [SerializeField]
        private int m_BlueprintPieces;

        [SerializeField]
        private float[] m_Probabilities;

        #region Properties
        public ECRATE crateType { get { return m_CrateType; } }
        public int numPieces { get { return m_BlueprintPieces; } }
        public float[] probabilities { get { return m_Probabilities; } }

        #endregion Properties

        public void Print()
        {
            var csv = new StringBuilder();
            csv.Append( "{" );
            for(int i = 0; i < probabilities.Length; i++ )
            {
                csv.Append( probabilities[i] );
                csv.Append( "," );
            }
            csv.Append( "}" );
            // Get rid of trailing comma
            csv.Remove( csv.Length - 2 , 1 );
            M.LogF( typeof( CrateMetadata ).Name, "crate: {0} pieces: {1} probabilities: {2}", crateType, numPieces, csv.ToString() );
        }
    }
}
