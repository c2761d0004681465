using Battleship.Feedback;
using Battleship.UI;
using Battleship.UI.MenuSystem;
using FENLEREN;
using UnityEngine;

namespace Battleship
{
    /// <summary>
    /// When a ship is sunk, this displays a banner slide animation and displays a ship sunk text.
    /// </summary>
    public class FeedbackShipSunkBanner : IFeedback
    {
        // Can be a bool parameter to FeedbackShipSunkBanner if we need this feedback happen on enemy turn. No looking forward for it.
        private bool m_PlayerTurn = true;
        /// <summary>
        /// Full width of the banner lines. They grow from 0 to this on entry and shrink back on
        /// exit.
        /// </summary>
        private float m_LineWidth = 600f;
        // Center offset of the AnimatedText, to which the AnimatedText slides. Also used to calculate the start position.
        private float m_TextOffset = 50f;
        // The result is: the AnimatedText starts offscreen and is animated until the offset matches, while the BannerBackground moves with the text.

        private ShipSunkBanner m_ShipSunkBanner;
        /// <summary>
        /// Read once at construction, so the slide distances match the screen size at that moment.
        /// </summary>
        private float m_ScreenWidth;
        private float m_LabelStartOffset;
        private float m_LabelEndOffset;
        private float m_BannerStartOffset;
        private float m_BannerEndOffset;

        public FeedbackShipSunkBanner()
        {
            m_ScreenWidth = Screen.width;

            // The signs follow the side of the turn. On the player's turn the label moves from -50
            // to +50 and the banner enters from the left edge.
            m_LabelStartOffset = m_PlayerTurn ? -m_TextOffset : m_TextOffset;
            m_LabelEndOffset = m_PlayerTurn ? m_TextOffset : -m_TextOffset;
            m_BannerStartOffset = m_PlayerTurn ? -m_ScreenWidth : m_ScreenWidth;
            m_BannerEndOffset = m_PlayerTurn ? m_ScreenWidth : -m_ScreenWidth;
        }

        public bool IsFinished()
        {
            // Reports finished at once, so the queue goes on while the banner keeps animating and
            // destroys itself.
            return true;
        }

        public void OnEnd()
        {
        }

        public void OnStart()
        {
            Transform overlayTransform = MenuManager.Instance.AnimationsOverlay.transform;

            // Create the ShipSunkBanner object
            m_ShipSunkBanner = MonoBehaviour.Instantiate(MenuManager.Instance.ShipSunkBannerPrefab, overlayTransform);
            m_ShipSunkBanner.Init();
            // Set position of the animation text AnimatedText and the BannerBackground
            m_ShipSunkBanner.Label.transform.localPosition = Vector3.right * m_LabelStartOffset;
            m_ShipSunkBanner.BannerBackground.transform.localPosition = Vector3.right * m_BannerStartOffset;

            // Make sure it's on top of everything and then start animating
            m_ShipSunkBanner.transform.SetAsLastSibling();
            m_ShipSunkBanner.gameObject.SetActive(true);

            _EnterBanner();
        }

        public void OnUpdate()
        {
        }

        private void _EnterBanner()
        {
            // The value runs from 1 to 0. At 1 the lines are 0 wide and the background is a full
            // screen off to the side. At 0 the lines are full width and the background is centred.
            LeanTween.value(m_ShipSunkBanner.gameObject, 1, 0, 0.5f)
                    .setOnUpdate((float dt) =>
                    {
                        // Set size of the banner lines. Using sizeDelta because we are using UI Image.
                        foreach (var line in m_ShipSunkBanner.Lines)
                        {
                            line.rectTransform.sizeDelta = new Vector2((1 - dt) * m_LineWidth, line.rectTransform.sizeDelta.y);
                        }
                        // Set position of the banner backgound.
                        m_ShipSunkBanner.BannerBackground.transform.localPosition = Vector3.right * (dt * m_BannerStartOffset);
                    })
                    .setOnComplete(() =>
                    {
                        _MoveLabel();
                    });
        }

        private void _MoveLabel()
        {
            LeanTween.value(m_ShipSunkBanner.gameObject, m_LabelStartOffset, m_LabelEndOffset, 1.5f)
                    .setOnUpdate((float dt) =>
                    {
                        // The tween value is the x position itself, going from the start offset to
                        // the end offset.
                        m_ShipSunkBanner.Label.transform.localPosition = Vector3.right * dt; // Set position of the animation text AnimatedText
                    })
                    .setOnComplete(() =>
                    {
                        _ExitBanner();
                    });
        }

        private void _ExitBanner()
        {
            // Here the value runs from 0 to 1, so the lines shrink and the background slides out
            // toward the end offset.
            LeanTween.value(m_ShipSunkBanner.gameObject, 0, 1, 0.25f)
                    .setOnUpdate((float dt) =>
                    {
                        // Set size of the banner lines. Using sizeDelta because we are using UI Image.
                        foreach (var line in m_ShipSunkBanner.Lines)
                        {
                            line.rectTransform.sizeDelta = new Vector2((1 - dt) * m_LineWidth, line.rectTransform.sizeDelta.y);
                        }
                        // Set position of the banner backgound.
                        m_ShipSunkBanner.BannerBackground.transform.localPosition = Vector3.right * (dt * m_BannerEndOffset);
                    })
                    .setOnComplete(() =>
                    {
                        // The banner instance lives only until the exit tween ends.
                        Object.Destroy(m_ShipSunkBanner.gameObject);
                    });
        }
    }
}
