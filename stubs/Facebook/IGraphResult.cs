// Stands in for Facebook's Facebook.Unity.IGraphResult: the outcome of a Graph API call.
namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
    }
}
