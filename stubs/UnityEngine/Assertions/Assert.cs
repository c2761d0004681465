// Stands in for Unity's UnityEngine.Assertions.Assert: a failed check is logged as an error.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message) { if (!condition) Debug.LogError("Assertion failed. " + message); }
    }
}
