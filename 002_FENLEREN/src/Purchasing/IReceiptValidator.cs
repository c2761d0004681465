using System;

namespace FENLEREN.Purchasing
{
    /// <summary>
    /// Checks a purchase's receipt. Returns the answer known now (defaultReturnValue where the
    /// check runs later) and gives the final answer to the callback.
    /// </summary>
    public interface IReceiptValidator
    {
        bool Validate(ProductMetadata product, string receipt, bool defaultReturnValue, Action<bool> callback);
    }
}
