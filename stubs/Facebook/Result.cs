// Stands in for Facebook's result objects (login and graph results) handed to the callbacks.
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal class Result : ILoginResult, IGraphResult
    {
        public Result(string error, bool cancelled)
        {
            Error = error;
            Cancelled = cancelled;
            ResultDictionary = new Dictionary<string, object>();
        }

        public string Error { get; private set; }

        public bool Cancelled { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public AccessToken AccessToken
        {
            get { return null; }
        }
    }
}
