// Stands in for Facebook's Facebook.Unity.ILoginResult: the outcome of a login.
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
