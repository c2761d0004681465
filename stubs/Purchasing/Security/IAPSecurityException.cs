// Stands in for Unity IAP's UnityEngine.Purchasing.Security.IAPSecurityException: a refused receipt.
namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : System.Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }
}
