// Stands in for Unity's UnityEngine.HeaderAttribute.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's, not a PropertyAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }
}
