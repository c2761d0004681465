/*
 * Fades a mesh's tint colour in on demand. Show stores a colour and speed, switches the object on
 * or off and, when showing, restarts the alpha at zero. Each frame, Update then lerps the alpha
 * toward 0.3, so the tint approaches that value ever more slowly without quite reaching it.
 */
using UnityEngine;

namespace Battleship.Animation
{
    public class Highlight : MonoBehaviour
    {
        private float m_Alpha;
        private Color m_Color;
        private MeshRenderer m_Renderer;
        private float m_TargetAlpha = 0.3f;
        private float m_Speed = 1f;

        private static readonly int materialTintColor = Shader.PropertyToID("_TintColor");

        private void Awake()
        {
            this.m_Renderer = GetComponent<MeshRenderer>();
        }

        public void Show(bool show)
        {
            // The default tint is orange, and its zero alpha is irrelevant because _SetAlpha
            // replaces the alpha every time it applies the colour.
            this.Show(show, new Color(1f, 0.392f, 0f, 0f), 1f);
        }

        public void Show(bool show, Color color, float speed)
        {
            this.m_Color = color;
            this.m_Speed = speed;
            // Activating the object before _SetAlpha matters: an object first enabled here runs
            // Awake inside SetActive, so m_Renderer is assigned before it is used.
            this.gameObject.SetActive(show);
            if (show)
            {
                this.m_Alpha = 0f;
                this._SetAlpha(this.m_Alpha);
            }
        }

        private void _SetAlpha(float a)
        {
            var pc = this.m_Color;
            pc.a = a;

            this.m_Renderer.material.SetColor(materialTintColor, pc);
        }

        void Update()
        {
            this.m_Alpha = Mathf.Lerp(this.m_Alpha, this.m_TargetAlpha, Time.deltaTime * this.m_Speed);
            this._SetAlpha(this.m_Alpha);
        }
    }
}
