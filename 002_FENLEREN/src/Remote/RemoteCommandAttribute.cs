/*
 * Marks a method as a remote command, reusing the description handling of DebugFunctionAttribute;
 * it can be applied to methods only.
 */
using System;
using FENLEREN.Debugging;

namespace FENLEREN.Remote
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RemoteCommandAttribute : DebugFunctionAttribute
    {
        public RemoteCommandAttribute(string description) : base(description)
        {
        }
    }
}
