// Stands in for UnityEngine.AnimationEvent: a function of the animated object's scripts, called at a time of the clip
// (with the string parameter where the function takes one).
namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public string stringParameter { get; set; }
    }
}
