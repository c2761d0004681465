// Stands in for UnityEngine.AnimationClip: blank (no curves), with the events the clip raises as it plays.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>
        /// In time order.
        /// </summary>
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }
}
