// Stands in for Facebook's Facebook.Unity.InitDelegate: called once FB.Init is done.
namespace Facebook.Unity
{
    public delegate void InitDelegate();
}
