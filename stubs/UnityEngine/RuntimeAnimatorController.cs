// Stands in for UnityEngine.RuntimeAnimatorController; the host lists in Behaviours the StateMachineBehaviours its states carry,
// and the clips that carry events.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Each Animator that plays a state of this controller gets its own instance of each type listed here.
        /// </summary>
        public List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();

        /// <summary>
        /// The clips of its states: the first is the default state's, another plays under its own name.
        /// </summary>
        public AnimationClip[] animationClips = new AnimationClip[0];
    }
}
