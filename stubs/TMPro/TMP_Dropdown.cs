// Stands in for TMPro.TMP_Dropdown: keeps its option labels and the selected index; nothing is shown.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [SerializeField] private int m_Value;
        private List<string> m_Options = new List<string>();

        public int value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> options)
        {
            m_Options.AddRange(options);
        }

        public void RefreshShownValue()
        {
        }
    }
}
