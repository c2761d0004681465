/*
 * Shows queued text messages one at a time in a feedback panel, with a background and an optional
 * action icon. PushMessage adds plain text, or actions from the other player, to the queue. It
 * returns the queued entry as an IFeedback whose IsFinished turns true once the entry's display
 * time runs out or it is cleared. Each frame, Update takes the next entry when the label is empty,
 * picks the background and icon by the action's player, and adds to the display timer. After
 * m_MessageDisplayTime it marks the entry finished and clears the label. An empty label is the
 * only signal that nothing is showing, and it also decides whether the panel is visible.
 */
using System.Collections;
using System.Collections.Generic;
using Battleship.Data.Action;
using Battleship.Feedback;
using Battleship.UI;
using FENLEREN.Debugging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Resources = Battleship.UI.ResourceManager;
using Time = UnityEngine.Time;

namespace Battleship.View
{
    
    public class UIPlayerFeedback :MonoBehaviour
    {
        /// <summary>
        /// A queue entry: action is null for plain text messages, finished is set only by
        /// UIPlayerFeedback, and the IFeedback callbacks do nothing.
        /// </summary>
        public class ActionFeedback :IFeedback
        {
            public GameAction action;
            public string message;
            public bool finished;

            public ActionFeedback(GameAction a, string msg)
            {
                action = a;
                message = msg;
                finished = false;
            }

            public void OnStart() {}
            public void OnEnd() {}
            public void OnUpdate() {}

            public bool IsFinished()
            {
                return finished;
            }
        }


        [SerializeField] private TextMeshProUGUI m_Message;
        [SerializeField] private Sprite m_PlayerBgSprite;
        [SerializeField] private Sprite m_OpponentBgSprite;
        [SerializeField] private Image m_FeedbackBg;
        [SerializeField] private Image m_ActionIcon;
        [SerializeField] private GameObject m_MessageContainer;

        private string m_PlayerId;
        private Dictionary<string, Sprite> m_CachedIcons = new Dictionary<string, Sprite>();
        private Queue<ActionFeedback> m_Messages = new Queue<ActionFeedback>();

        public float m_MessageDisplayTime = 3;
        private float m_DisplayTime;

        private ActionFeedback m_CurrentMessage;

        private Vector3 m_PlayerIconPosition;
        private Vector3 m_OpponentIconPosition;

        public bool IsShowingMessage {
            // True while text is shown, entries are waiting or the container is active. It is
            // false whenever m_Message is null.
            get {return m_Message != null && (m_Message.text != string.Empty || MessagesInQueue > 0 || m_MessageContainer.gameObject.activeSelf);}
        }

        public int MessagesInQueue {
            get {return m_Messages != null?m_Messages.Count:0;}
        }

        public void Init(string playerId)
        {
            m_PlayerId = playerId;            
            
            var feedbackRect = m_MessageContainer.transform as RectTransform;
            
            // The icon positions sit 80 units in from each side of the panel, with the opponent on
            // the left and the player on the right. A panel 600 wide gives x = -220 and x = 220.
            m_OpponentIconPosition = Vector3.left * feedbackRect.sizeDelta.x / 2 + Vector3.right * 80;
            m_PlayerIconPosition = Vector3.right * feedbackRect.sizeDelta.x / 2  + Vector3.left * 80;
        }

        public void Show(bool show)
        {
            m_MessageContainer.SetActive(show);
        }

        public void SetFeedbackPanelPosition(Vector3 gridPlaceholderPos)
        {
            if (m_MessageContainer != null)
            {
                // Moves the panel only horizontally to the grid's x and keeps its current y and z.
                m_MessageContainer.transform.position = new Vector3(gridPlaceholderPos.x,m_MessageContainer.transform.position.y, m_MessageContainer.transform.position.z);
            }
        }

        public IFeedback PushMessage(string message)
        {
            // A plain message has no action, so Update shows it with the player background and no
            // icon.
            ActionFeedback feedback = new ActionFeedback(null, message);
            m_Messages.Enqueue(feedback);
            
            return feedback;

        }
        
        public IFeedback PushMessage(GameAction action, bool clearOthers = false)
        {
            // Clearing drops the waiting entries, marks the entry on screen finished and empties
            // the label. The next Update can then show a new entry straight away.
            if (clearOthers)
            {
                m_Messages.Clear();
                if (m_CurrentMessage != null)
                {
                    m_CurrentMessage.finished = true;    
                }
                m_Message.text = string.Empty;
                m_DisplayTime = 0;
            }

            // Only actions that come from another player and are not of type "EG" are queued. This
            // player's own actions and "EG" actions return null.
            bool isFromThisPlayer = action.playerId == m_PlayerId;
            
            if (action.type != "EG")
            {
                if (!isFromThisPlayer)
                {
                    ActionFeedback feedback = new ActionFeedback(action, action.ToString());
                    m_Messages.Enqueue(feedback);
                    return feedback;

                }
            }
            else
            {
                // The cast throws if an "EG" action is not an ActionEndGame.
                ActionEndGame endGameAction = (ActionEndGame)action;
            }

            return null;
        }

        /// <summary>
        /// Returns the cached sprite when the name is a key in the cache, and otherwise loads it by
        /// name through LoadAbilityTexture. If the cache lookup throws, it falls back to loading.
        /// </summary>
        private Sprite _LoadActionIcon(string name)
        {
            Sprite s = null;
            if (m_CachedIcons.ContainsKey(name))
            {
                try
                {
                    m_CachedIcons.TryGetValue(name, out s);
                }
                catch (System.Exception)
                {
                    M.LogErrorF("UI.UIPlayerFeedback", "Error fetching cached icon {0}. Reloading from resources.", name);
                    return Resources.LoadAbilityTexture(name);
                }
            }
            else
            {
                s = Resources.LoadAbilityTexture(name);
            }

            return s;
        }

        private string _GetResourceNameForAction(GameAction action)
        {
            // For an action of type T, the name is "IconPlayerT" when it comes from this player
            // and "IconOpponentT" otherwise.
            return string.Format("Icon{0}{1}", action.playerId == m_PlayerId?"Player":"Opponent" ,action.type);
        }
        
        void Update()
        {
            // A new entry is taken only when the label is empty, so messages never overlap.
            if (m_Message.text == string.Empty && m_Messages.Count > 0)
            {
                ActionFeedback m = m_Messages.Dequeue();

                if (m.action == null)
                {
                    m_ActionIcon.gameObject.SetActive(false);
                    m_FeedbackBg.sprite = m_PlayerBgSprite;
                }
                else
                {
                    // "ET" actions show no icon. Other actions show one only if the sprite loaded.
                    if (m.action.type != "ET")
                    {
                        string spriteName = _GetResourceNameForAction(m.action);
                        Sprite icon = _LoadActionIcon(spriteName);

                        m_ActionIcon.gameObject.SetActive(icon != null);
                        m_ActionIcon.sprite = icon;
                    }
                    else
                    {
                        m_ActionIcon.gameObject.SetActive(false);
                    }

                    m_FeedbackBg.sprite = m.action.playerId == m_PlayerId ? m_PlayerBgSprite : m_OpponentBgSprite;
                }
                
                m_Message.text = m.message;
                m_CurrentMessage = m;
            }

            if (m_Message.text != string.Empty)
            {
                // Time.deltaTime is already scaled by timeScale, so the scale applies twice. At
                // timeScale 1 the timer follows game time, and at 0.5 it runs at a quarter of real
                // speed.
                m_DisplayTime += Time.deltaTime * Time.timeScale;
            }

            // With the default 3 seconds and timeScale 1, each message stays on screen for about 3
            // seconds.
            if (m_DisplayTime > m_MessageDisplayTime)
            {
                m_CurrentMessage.finished = true;
                
                m_Message.text = string.Empty;
                m_DisplayTime = 0;
            }

            // Panel visibility follows the label every frame, so an outside Show(true) lasts only
            // until the next Update.
            Show(m_Message.text != string.Empty);
        }
    }
}
