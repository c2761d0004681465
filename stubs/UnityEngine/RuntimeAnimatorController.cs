// Stands in for UnityEngine.RuntimeAnimatorController; the host lists in Behaviours the StateMachineBehaviours its states carry.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Each Animator that plays a state of this controller gets its own instance of each type listed here.
        /// </summary>
        public List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
    }
}
