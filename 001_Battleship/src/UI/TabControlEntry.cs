/*
 * Holds one tab's button and panel, and switches both between the selected and unselected look.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Battleship.UI
{
    [Serializable]
    public abstract class TabControlEntry
    {
        [SerializeField] 
        protected GameObject m_PanelTransform;
        
        [SerializeField]
        protected Button m_TabButton;
        
        [SerializeField]
        protected Sprite m_DefaultSprite;
        
        [SerializeField]
        protected Sprite m_SelectedSprite;
        
        protected TextMeshProUGUI m_ButtonLabel;

        public GameObject PanelTransform => m_PanelTransform;
        public Button TabButton => m_TabButton;

        /// <summary>
        /// A selected tab's button is disabled so it can't be pressed again, its panel is shown,
        /// and its label is scaled to 1.15 times; unselected tabs get scale 1. Each sprite is
        /// swapped only if one was assigned, otherwise the button keeps its current image. The
        /// label is found once among the button's children and then cached.
        /// </summary>
        public virtual void SetSelected(bool isSelected)
        {
            m_TabButton.interactable = !isSelected;
            m_PanelTransform.SetActive(isSelected);

            if (m_ButtonLabel == null)
            {
                m_ButtonLabel = m_TabButton.GetComponentInChildren<TextMeshProUGUI>();
            }

            m_ButtonLabel.transform.localScale = isSelected ? Vector3.one * 1.15f : Vector3.one;

            if (m_DefaultSprite != null && !isSelected)
            {
                m_TabButton.image.sprite = m_DefaultSprite;
            }

            if (m_SelectedSprite != null && isSelected)
            {
                m_TabButton.image.sprite = m_SelectedSprite;
            }
        }
            
    }
}
