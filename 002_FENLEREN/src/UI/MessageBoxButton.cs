/*
 * A UI Button that adds a name and a flag for closing the box, and forwards its onClick as an
 * OnClick event that carries itself and that MessageBox subscribes to.
 */
using System;
using FENLEREN.Debugging;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEREN.UI
{
    public class MessageBoxButton : Button 
    {
        public event Action<MessageBoxButton> OnClick;

        [SerializeField] private String m_ButtonName;
        [SerializeField] private bool m_ClosesMessageBox = true;

        protected override void Start()
        {
            base.Start();
            // The listener is added in Start, so OnClick is raised only after Start has run.
            this.onClick.AddListener(OnButtonClick);
        }

        public String GetButtonName()
        {
            return m_ButtonName;
        }

        public bool ClosesMessageBox()
        {
            return m_ClosesMessageBox;
        }

        void OnButtonClick()
        {
            if (OnClick != null)
            {
                OnClick.Invoke(this);
            }
        }
    }    
}
