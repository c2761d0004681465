// Stands in for Facebook's Facebook.Unity.AccessToken: there is none, since no one logs in.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }
}
