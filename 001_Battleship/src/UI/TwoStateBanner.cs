/*
 * An abstract banner with colours and sprites set in the Inspector for two states; subclasses pick
 * one through Init(bool).
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace Battleship.UI
{
    public abstract class TwoStateBanner : Banner
    {
        [SerializeField]
        protected Color m_FirstStateColor;

        [SerializeField]
        protected Color m_SecondStateColor;

        [SerializeField]
        protected Sprite m_FirstStateSprite;

        [SerializeField]
        protected Sprite m_SecondStateSprite;

        public abstract void Init(bool state);
    }
}
