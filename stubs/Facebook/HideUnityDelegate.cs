// Stands in for Facebook's Facebook.Unity.HideUnityDelegate: called when the app is hidden or shown.
namespace Facebook.Unity
{
    public delegate void HideUnityDelegate(bool isUnityShown);
}
