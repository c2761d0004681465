// Stands in for Unity's UnityEngine.HideInInspector.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class HideInInspector : Attribute
    {

    }
}
