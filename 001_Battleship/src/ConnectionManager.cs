/*
 * Polls network reachability on a fixed-step cooldown and publishes connection changes through the
 * EventManager. FixedUpdate counts the cooldown down and, once it drops below zero, starts an
 * asynchronous check whose result comes back to _OnConnectionCheck. A recovery from disconnected
 * to reachable is only accepted after a second, forced check two seconds later, while a failure is
 * applied at once. SetConnectionStatus updates the connected flag, sends the events chosen by the
 * inspector switches, and only then records the new state as the previous one.
 */
using UnityEngine;
using FENLEREN.UI;
using FENLEREN.Core;
using System.Collections;

namespace Battleship
{
    public class ConnectionManager : MonoBehaviour
    {
        private static ConnectionManager s_Instance;

        #region EditorFields
        [SerializeField] private float m_CheckInterval;
        [SerializeField] private string m_CheckAddress = "8.8.8.8";

        [SerializeField] private bool m_SendAllChecks;
        [SerializeField] private bool m_SendOnConnUp;
        [SerializeField] private bool m_SendOnConnDown;
        #endregion

        public static string CONNECTION_UPDATE = "ConnectionUpdate";
        public static string CONNECTION_UPDATE_UP = "ConnectionUpdateUp";
        public static string CONNECTION_UPDATE_DOWN = "ConnectionUpdateDown";

        #region Variables
        private float m_Cooldown;
        private bool m_Init;
        private bool m_OnDoubleCheck;

        /// <summary>
        /// Previous reported state, compared in _SendEvents to detect up and down transitions;
        /// WarnConnectionLost sets it to false without touching connected, so with the up switch
        /// on, the next successful check sends the up event.
        /// </summary>
        private bool m_PrevState = true;
        #endregion

        #region Properties
        public static ConnectionManager Instance { get { return s_Instance; } }
        public bool connected { get; private set; }

        public float checkInterval { get { return m_CheckInterval; } set { m_CheckInterval = value; } }
        #endregion

        #region Unity Behavior
        void Awake()
        {
            s_Instance = this;
        }

        void Start()
        {
            m_Cooldown = m_CheckInterval;
            m_Init = true;
            connected = true;
        }

        public void WarnConnectionLost()
        {
            m_PrevState = false;
            m_Cooldown = m_CheckInterval;
        }

        public void ManualConnectionCheck()
        {
            // Checks immediately regardless of the cooldown or a pending double check, then
            // restarts the cooldown.
            FENLEREN.Utils.Web.CheckConnection((bool status) => _OnConnectionCheck(status), m_CheckAddress, 2f);
            m_Cooldown = m_CheckInterval;
        }

        void FixedUpdate()
        {
            if (_ShouldCheck())
            {
                _ConnectionCheck();
            }
        }

        void _ConnectionCheck(bool force = false)
        {
            // Reads as (cooldown below zero and no double check pending) or force, so a pending
            // double check holds back periodic checks but not the forced recheck. Example: with an
            // interval of 1 and a 0.02 fixed step, about 50 steps pass between checks.
            if ((m_Cooldown < 0) && !m_OnDoubleCheck || force)
            {
                FENLEREN.Utils.Web.CheckConnection((bool status) => _OnConnectionCheck(status), m_CheckAddress, 2f);
                m_Cooldown = m_CheckInterval;

            }
            else
            {
                m_Cooldown -= Time.fixedDeltaTime;
            }
        }
        #endregion

        void _OnConnectionCheck(bool status)
        {
            if (!connected && status)
            {
                // The first success after a loss starts the delayed recheck instead of reporting;
                // the recheck's success arrives with m_OnDoubleCheck still set and is applied.
                if (!m_OnDoubleCheck)
                {
                    StartCoroutine(DoDoubleCheck());
                }
                else
                    SetConnectionStatus(status);
            }
            else
                SetConnectionStatus(status);
        }

        private void SetConnectionStatus(bool status)
        {
            // Clearing the flag lets periodic polling resume, also when the recheck failed.
            m_OnDoubleCheck = false;
            connected = status;
            _SendEvents(status);
            m_PrevState = status;
        }

        IEnumerator DoDoubleCheck()
        {
            m_OnDoubleCheck = true;
            yield return new WaitForSeconds(2.0f);
            _ConnectionCheck(true);
        }

        void _SendEvents(bool status)
        {
            if (m_SendAllChecks)
            {
                FENLEREN.Core.EventManager.Instance.SendEvent(CONNECTION_UPDATE, status);
            }

            // m_PrevState still holds the old value here, because SetConnectionStatus updates it
            // only after this call.
            if (m_SendOnConnUp && !m_PrevState && status)
            {
                FENLEREN.Core.EventManager.Instance.SendEvent(CONNECTION_UPDATE_UP);
            }

            if (m_SendOnConnDown && m_PrevState && !status)
            {
                FENLEREN.Core.EventManager.Instance.SendEvent(CONNECTION_UPDATE_DOWN);
            }
        }

        bool _ShouldCheck()
        {
            return m_Init;
        }

        public void LostConnectionPopup()
        {
            Battleship.UI.MenuSystem.Popup<Battleship.UI.MenuSystem.InfoPopup>.Show(new Battleship.UI.MenuSystem.PopupArgs(string.Empty, Utils.GetTranslation("PopUp/Text/NoConnection")), Battleship.UI.MenuSystem.MenuAnimator.EAnimation.NoOverride);
        }

        void OnMessageBoxButtonClicked(MessageBox mb, string buttonName)
        {
            // On OK, a disconnected state triggers an immediate check; otherwise the up event is
            // sent directly.
            if (buttonName == "OK")
            {
                if (Instance.connected == false)
                {
                    Instance.ManualConnectionCheck();
                }
                else
                    FENLEREN.Core.EventManager.Instance.SendEvent(ConnectionManager.CONNECTION_UPDATE_UP);
            }
        }
    }
}
