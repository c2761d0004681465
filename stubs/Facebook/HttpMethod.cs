// Stands in for Facebook's Facebook.Unity.HttpMethod.
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }
}
