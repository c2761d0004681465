// Stands in for Facebook's Facebook.Unity.IResult: what every SDK callback receives.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        IDictionary<string, object> ResultDictionary { get; }
    }
}
