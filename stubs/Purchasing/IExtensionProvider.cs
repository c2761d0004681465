// Stands in for Unity IAP's UnityEngine.Purchasing.IExtensionProvider (store extensions; none here).
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
    }
}
