// Stands in for LeanTween's hidden updater object: moves every tween on each frame.
using UnityEngine;

internal class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween._Update(Time.deltaTime);
    }
}
