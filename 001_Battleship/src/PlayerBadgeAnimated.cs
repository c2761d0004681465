using System;
using FENLEREN.Utils;
using UnityEngine;

namespace Battleship
{
    /// <summary>
    /// Relays animation timeline events to code listeners through OnAnimationEventTriggered.
    /// </summary>
    public class PlayerBadgeAnimated : MonoBehaviour
    {
        // Event for animation events.
        public event Action<string> OnAnimationEventTriggered;

        // Call this in animation timeline events.
        public void AnimationEventCallback(string type)
        {
            // Animation events can fire when nothing is subscribed, so the null check prevents an
            // exception.
            if(OnAnimationEventTriggered != null)
            {
                OnAnimationEventTriggered.Invoke( type );
            }
        }
    }
}
