/*
 * Queues feedback messages and, in Update, shows them one at a time for about 1.5 seconds each.
 * Child 0 is visible only while a message is on screen. Init supplies the local player id, which
 * decides whether action messages read as yours or the opponent's.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.Data.Action;
using System.Collections.Generic;
using UnityEngine.UI;


namespace Battleship.Prototyping
{

    /// <summary>
    /// Show user feedback about their own or the opponents actions
    /// </summary>
    public class PlayerFeedback : MonoBehaviour
    {
        /// <summary>
        /// How long the current message has been shown; it is reset to 0 when the message is
        /// cleared.
        /// </summary>
        private float m_DisplayTime;

        [SerializeField]
        private Text m_Message;
        private Queue<string> m_Messages = new Queue<string>();

        private string m_PlayerId;

        public void Init(string playerId)
        {
            m_PlayerId = playerId;
        }

        public void Show(bool show)
        {
            transform.GetChild(0).gameObject.SetActive(show);
        }

        public void PushMessage(string message)
        {
            m_Messages.Enqueue(message);
        }

        public void PushMessage(GameAction action)
        {
            string message = "You have ";
            // Compared to the id from Init, so before Init every action with a non-null id reads
            // as the opponent's.
            if (action.playerId != m_PlayerId)
            {
                message = "Your opponent has ";
            }

            // Actions of type "EG" produce no message at all.
            if(action.type != "EG")
            {
                message += action.ToString();

                PushMessage(message);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // An empty text means no message is showing, so the next queued one is taken.
            if(m_Message.text == string.Empty && m_Messages.Count > 0)
            {
                m_Message.text = m_Messages.Dequeue();
            }

            if (m_Message.text != string.Empty)
            {
                // Time does not advance while timeScale is 0, so a message stays up during a
                // pause.
                m_DisplayTime += Time.deltaTime * Time.timeScale;
            }

            // Once past 1.5 seconds the text is cleared, and the next queued message appears on
            // the next frame.
            if(m_DisplayTime > 1.5f)
            {
                m_Message.text = string.Empty;
                m_DisplayTime = 0;
            }

            Show(m_Message.text != string.Empty);
        }
    }
}
