/*
 * Shows a player's rank as a number label, a badge sprite, a row of star images and an avatar, and
 * can scale the whole object by rank bracket. Init(User) converts the user's star count to a rank
 * through RankSystem, then runs Init(rank, adjustScale). That call sets the label, then the badge
 * and stars, then the optional scale. Init(User) finally applies the user's picture as the avatar.
 * SetBadge loads the badge sprite through ResourceManager, switches every star off and then
 * switches on as many stars as Utils gives for the rank.
 */
using Battleship.Data; // User
using Battleship.Ranks; // RankSystem
using FENLEREN.Debugging; // M
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    public class PlayerBadge : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_RankLabel = null;
        [SerializeField]
        private Image m_Badge;
        [SerializeField]
        private Image m_Avatar;
        [SerializeField]
        private Image[] m_Stars;

        /// <summary>
        /// Star count from the last SetBadge. SetBadge activates m_Stars[0] to m_Stars[count-1], so
        /// the count is expected to be no larger than the array.
        /// </summary>
        private int m_BadgeStars;

        private bool m_UsingFacebook;

        public Image Badge
        {
            get { return m_Badge; }
        }

        public TextMeshProUGUI RankLabel
        {
            get { return m_RankLabel; }
        }

        public int BadgeStars
        {
            get { return m_BadgeStars; }
        }

        public Sprite Avatar
        {
            get { return m_Avatar.sprite; }
        }

        private void Awake()
        {
        }

        public void SetLabel(int rank)
        {
            m_RankLabel.text = rank.ToString();
        }

        public void SetBadge(int rank)
        {
            string badgeName = Utils.GetBadgeNameForRank(rank);
            var badgeSprite = ResourceManager.LoadBadgeTexture(badgeName);
            // The warning only reports the miss: the null sprite is still assigned below, so the
            // previous badge sprite is replaced rather than kept.
            if (badgeSprite == null)
            {
                M.LogWarningF("UI.PlayerBadge", "Error loading badge texture for {0}", badgeName);
            }
            m_Badge.sprite = badgeSprite;

            m_BadgeStars = Utils.GetBadgeStarsForRank(rank);
            // Clearing first matters when the rank drops: going from three stars to one turns the
            // two extra stars back off.
            _ResetStars();
            for (int i = 0; i < m_BadgeStars; ++i)
                m_Stars[i].gameObject.SetActive(true);
        }

        public void SetAvatar(Sprite s)
        {
            m_Avatar.sprite = s;
        }

        public void Init(int playerRank, bool adjustScale)
        {
            SetLabel(playerRank);
            SetBadge(playerRank);

            if (adjustScale)
            {
                _AdjustScale(playerRank);
            }
        }

        /// <summary>
        /// Inclusive rank range, fromRank through toRank, mapped to one uniform scale.
        /// </summary>
        struct ScaleAdjustment
        {
            public int fromRank;
            public int toRank;
            public float scale;
            public ScaleAdjustment(int f, int t, float s)
            {
                fromRank = f;
                toRank = t;
                scale = s;
            }
        }

        /// <summary>
        /// Brackets are scanned in order and the first match wins. Rank 68, for example, falls in
        /// 66–70 and gives 1.35. A rank outside 1–75 matches nothing and _GetScale returns 1.
        /// </summary>
        readonly ScaleAdjustment[] scales = new ScaleAdjustment[] {
            new ScaleAdjustment(1,20,1.6f),
            new ScaleAdjustment(21,65,1.45f),
            new ScaleAdjustment(66,70,1.35f),
            new ScaleAdjustment(71,75,1.2f),
        };
        private float _GetScale(int rank)
        {
            for (int i = 0; i < scales.Length; ++i)
                if (scales[i].fromRank <= rank && scales[i].toRank >= rank)
                    return scales[i].scale;
            return 1;
        }
        private void _AdjustScale(int rank)
        {
            var scale = _GetScale(rank);
            // The same factor is applied to x, y and z, replacing any earlier scale rather than
            // multiplying it.
            transform.localScale = Vector3.one * scale;
        }

        public void Init(User user, bool adjustScale = true)
        {
            int stars = user.stars;
            int rank = RankSystem.GetRankFromStars(stars);
            Init(rank, adjustScale);
            SetAvatar(user.picture);
        }

        private void _ResetStars()
        {
            for (int i = 0; i < m_Stars.Length; ++i)
                m_Stars[i].gameObject.SetActive(false);
        }
    }
}
