/*
 * Fills a panel either for an AI opponent, with a name and the CPU icon and the badge hidden, or
 * for a human player, with a name and a PlayerBadge. When the user must be fetched first,
 * SetPlayerInfoAfterFetching blanks the panel, places a loading icon where the badge sits and
 * returns SetPlayerInfo(User) as the callback. When that callback gets a non-null user, it
 * destroys the loading icon and fills in the name and badge.
 */
using Battleship.Data;
using Battleship.GameSparks;
using Battleship.Ranks;
using FENLEREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    public class PlayerPanel : MonoBehaviour
    {
        [SerializeField]
        private PlayerBadge m_PlayerBadge = null;
        [SerializeField]
        private TextMeshProUGUI m_PlayerNameLabel = null;

        [SerializeField]
        private LoadingIcon m_LoadingIconPrefab = null;

        [SerializeField]
        private Image m_CPUIcon = null;

        private LoadingIcon m_LoadingIcon = null;

        public void SetAIInfo(string commanderId)
        {
            // A null id shows the literal "CPU". Otherwise the id is upper-cased into a
            // translation key, so "abc" looks up "General/Commander/ABC".
            string label = commanderId == null ? "CPU" : Utils.GetTranslation("General/Commander/" +
                                                commanderId.ToUpper(), false);
            m_PlayerNameLabel.text = label;

            m_CPUIcon.gameObject.SetActive(true);
            m_PlayerBadge.gameObject.SetActive(false);
        }
        
        public void SetPlayerInfo(string playerId, int rank, string commanderId)
        {
            m_PlayerNameLabel.text = Utils.StandardizeFBDisplayName(playerId);

            m_CPUIcon.gameObject.SetActive(false);
            m_PlayerBadge.gameObject.SetActive(true);

            // Scale adjustment is always on here. The avatar is replaced with the default
            // commander avatar only when a commander id is given; otherwise it keeps whatever
            // sprite the badge already had.
            m_PlayerBadge.Init(rank, true);
            if (commanderId != null)
            {
                m_PlayerBadge.SetAvatar(ResourceManager.LoadDefaultCommanderAvatarTexture());
            }
        }

        public void SetPlayerInfo(User user)
        {
            // A null user returns before anything changes, so a pending loading icon stays on
            // screen and the name stays blank.
            if (user == null)
            {
                return;
            }
            if (m_LoadingIcon != null)
            {
                Destroy(m_LoadingIcon.gameObject);
            }

            // Only the app's own user gets its GameSparks display name; any other user is labelled
            // "Opponent".
            m_PlayerNameLabel.text = user.Equals(AppController.Instance.User) ? 
                                        GameSparksService.Instance.playerDisplayName : "Opponent";

            m_CPUIcon.gameObject.SetActive(false);
            m_PlayerBadge.gameObject.SetActive(true);

            m_PlayerBadge.Init(user, true);
        }

        public System.Action<User> SetPlayerInfoAfterFetching()
        {
            m_CPUIcon.gameObject.SetActive(false);
            m_PlayerBadge.gameObject.SetActive(false);
            m_PlayerNameLabel.text = string.Empty;

            // The icon is parented to this panel and moved to the badge's local position so it
            // takes the badge's place while the badge is hidden.
            m_LoadingIcon = Instantiate(m_LoadingIconPrefab, transform);
            m_LoadingIcon.transform.localPosition = m_PlayerBadge.transform.localPosition;

            // The method group converts to Action<User>; the caller invokes it once the user data
            // arrives.
            return SetPlayerInfo;
        }

        public void SetAvatar(Sprite avatar)
        {
            m_PlayerBadge.SetAvatar(avatar);
        }
    }
}
