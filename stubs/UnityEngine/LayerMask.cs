// Stands in for Unity's UnityEngine.LayerMask: named layers get numbers in the order first asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value { get; set; }

        public static int NameToLayer(string name)
        {
            int i = s_Names.IndexOf(name);
            // An unknown name gets the next number here, where Unity returns -1.
            if (i < 0)
            {
                s_Names.Add(name);
                i = s_Names.Count - 1;
            }
            return i;
        }

        public static int GetMask(params string[] names)
        {
            int mask = 0;
            foreach (string n in names)
            {
                mask |= 1 << NameToLayer(n);
            }
            return mask;
        }

        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }
}
