/*
 * Generic paging over an array. Previous and next buttons move an index through the loaded data,
 * keep the current element in step, disable themselves at the ends and ask the subclass to redraw.
 * LoadData has to run before navigation. It resets to the first element and draws without
 * animation, while button steps use the default animated draw.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FENLEREN.Debugging;
namespace Battleship.UI
{
    [Serializable]
    public abstract class Carousel<T> : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        protected Button m_PreviousButton;

        [SerializeField]
        protected Button m_NextButton;

        protected T[] m_Data;

        protected T m_CurrentElement;

        protected int m_PreviousIndex;

        protected int m_CurrentIndex;

        #endregion Fields

        #region UI Funcs

        public abstract void DrawCurrentElement(bool animate = true);

        #endregion UI Funcs

        #region Unity Callbacks

        /// <summary>
        /// Listeners are attached only to buttons assigned in the Inspector. The position and
        /// current element start at index 0 and the default value until LoadData runs.
        /// </summary>
        protected virtual void Awake()
        {
            if (m_NextButton != null)
            {
                m_NextButton.onClick.AddListener(() => { OnNextButtonClicked(); });
            }
            if (m_PreviousButton != null)
            {
                m_PreviousButton.onClick.AddListener(() => { OnPreviousButtonClicked(); });
            }
            m_CurrentIndex = m_PreviousIndex = 0;
            m_CurrentElement = default(T);
        }

        private void Update()
        {}

        #endregion Unity Callbacks

        #region Public API

        public T CurrentElement()
        {
            return m_CurrentElement;
        }

        /// <summary>
        /// Null or empty input is rejected with a warning, and the earlier data and position are
        /// kept.
        /// </summary>
        public void LoadData(T[] newData)
        {
            if (newData == null || newData.Length == 0)
            {
                M.LogWarning("UI.Carousel", "Trying to load empty or null data collection.");
                return;
            }

            m_Data = newData;

            m_CurrentIndex = m_PreviousIndex = 0;
            m_CurrentElement = m_Data[m_CurrentIndex];

            _UpdateButtonState();
            DrawCurrentElement(false);
        }
        #endregion Public API

        #region Helpers

        protected void SetNextButtonState(bool state)
        {
            m_NextButton.interactable = state;
        }

        protected void SetPreviousButtonState(bool state)
        {
            m_PreviousButton.interactable = state;
        }

        private void OnNextButtonClicked()
        {
            // Stops at the last element instead of wrapping round.
            if (m_CurrentIndex == m_Data.Length - 1)
                return;

            // The position before the step is kept in m_PreviousIndex for subclasses.
            m_PreviousIndex = m_CurrentIndex;
            m_CurrentIndex++;
            m_CurrentElement = m_Data[m_CurrentIndex];

            _UpdateButtonState();
            DrawCurrentElement();
        }

        public void OnPreviousButtonClicked()
        {
            if (m_CurrentIndex == 0)
                return;

            m_PreviousIndex = m_CurrentIndex;
            m_CurrentIndex--;
            m_CurrentElement = m_Data[m_CurrentIndex];

            _UpdateButtonState();
            DrawCurrentElement();
        }

        /// <summary>
        /// Example: with 3 items at index 0, only next is enabled; at index 2, only previous is
        /// enabled; a single item disables both.
        /// </summary>
        private void _UpdateButtonState()
        {
            SetNextButtonState(m_CurrentIndex < (m_Data.Length - 1));
            SetPreviousButtonState(m_CurrentIndex > 0);
        }

        #endregion Helpers
    }
}
