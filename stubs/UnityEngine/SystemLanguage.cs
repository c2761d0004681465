// Stands in for Unity's UnityEngine.SystemLanguage.
namespace UnityEngine
{
    /// <summary>
    /// Unity's enum has many more languages than these.
    /// </summary>
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Unknown = 42,
    }
}
