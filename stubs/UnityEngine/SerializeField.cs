// Stands in for Unity's UnityEngine.SerializeField.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SerializeField : Attribute
    {

    }
}
