// Stands in for Unity's UnityEngine.Assertions.Assert: the namespace that a using names; no member is called.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
