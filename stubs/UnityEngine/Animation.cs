// Stands in for UnityEngine.Animation (legacy clips); nothing is animated.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool playAutomatically = true;

        public bool Play()
        {
            return true;
        }
    }
}
