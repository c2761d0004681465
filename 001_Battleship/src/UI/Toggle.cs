/*
 * On/off button built on Selectable that shows one of two sprites on its required Image and
 * reports each press with its GameObject name.
 */
using System;
using Battleship.Audio;
using FENLEREN;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Battleship.UI
{
    [RequireComponent(typeof(Image))]
    public class Toggle : Selectable
    {
        [Serializable] [SerializeField] public class ToggleEvent : UnityEvent<String> { }

        [SerializeField]
        private bool m_IsOn;
        [SerializeField]
        private Sprite m_OnSprite;
        [SerializeField]
        private Sprite m_OffSprite;

        /// <summary>
        /// Created in code and not serialized, so listeners are added by scripts such as
        /// ToggleGroup.
        /// </summary>
        private ToggleEvent m_OnValueChanged = new ToggleEvent();

        /// <summary>
        /// Setting the value also swaps the sprite, without raising OnValueChanged.
        /// </summary>
        public bool IsOn
        {
            get
            { 
                return m_IsOn; 
            }

            set 
            { 
                m_IsOn = value; 

                _UpdateState(); 
            }
        }

        public ToggleEvent OnValueChanged
        {
            get
            { 
                return m_OnValueChanged; 
            }
        }

        /// <summary>
        /// Uses the required Image as the target graphic and shows the sprite for the serialized
        /// start state.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            targetGraphic = GetComponent<Image>();

            _UpdateState();
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            _OnPress();
        }

        /// <summary>
        /// The value flips before listeners run, so they see the new state, and a ToggleGroup may
        /// then set it again. A sound plays on every press.
        /// </summary>
        private void _OnPress()
        {
            IsOn = !IsOn;

            if (m_OnValueChanged != null)
            {
                m_OnValueChanged.Invoke(this.name);
            }

            Singleton<AudioSystem>.Instance.PlayAudioFile(EAudioFile.SoundButtonGeneralPress, true);
        }

        private void _UpdateState()
        {
            (targetGraphic as Image).sprite = m_IsOn ? m_OnSprite : m_OffSprite;
        }
    }
}
