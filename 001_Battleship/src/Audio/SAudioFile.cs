namespace Battleship.Audio
{
    using System;
    using UnityEngine;

    /// <summary>
    /// One entry of AudioSystem's music or sound effect lists, set in the inspector.
    /// </summary>
    [Serializable]
    public struct SAudioFile
    {
        public EAudioFile Name;
        public AudioClip Clip;
        public float Volume;

        public override string ToString()
        {
            return Name.ToString();
        }
    }
}
