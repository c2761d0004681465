// Stands in for UnityEngine.Shader: only the numbering of material property names.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_Ids.Count + 1;
                s_Ids.Add(name, id);
            }
            return id;
        }
    }
}
