// Stands in for Facebook's Facebook.Unity.FacebookDelegate: the callback of an SDK call.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
