// Stands in for UnityEngine.Material: keeps its colour and texture properties; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();

        /// <summary>
        /// Unity has no public parameterless Material constructor; this stub adds one, giving a
        /// material with no shader and no properties set.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_Colors = new Dictionary<int, Color>(source.m_Colors);
            m_Textures = new Dictionary<int, Texture>(source.m_Textures);
        }

        public Color color
        {
            get { return _GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get
            {
                Texture t;
                m_Textures.TryGetValue(Shader.PropertyToID("_MainTex"), out t);
                return t;
            }
            set { SetTexture(Shader.PropertyToID("_MainTex"), value); }
        }

        private Color _GetColor(string name)
        {
            Color c;
            return m_Colors.TryGetValue(Shader.PropertyToID(name), out c) ? c : Color.white;
        }

        public void SetColor(string name, Color value)
        {
            SetColor(Shader.PropertyToID(name), value);
        }

        public void SetColor(int nameID, Color value)
        {
            m_Colors[nameID] = value;
        }

        public void SetTexture(int nameID, Texture value)
        {
            m_Textures[nameID] = value;
        }
    }
}
