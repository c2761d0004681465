/*
 * Sets up a banner for a shot result: a hit uses the first-state outline colour and sprite, a miss
 * the second. Its text comes from the "Battle/Text/Hit" or "Battle/Text/Miss" key.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Battleship.UI
{
	public class ShotBanner : TwoStateBanner
	{
		public AnimationCurve animationCurve;

		public override void Init(bool hit)
		{
			Material newMaterial = new Material(m_Label.fontMaterial);
			newMaterial.SetColor("_OutlineColor", hit ? m_FirstStateColor : m_SecondStateColor);
			m_Label.fontMaterial = newMaterial;

			m_Label.text = Utils.GetTranslation(string.Format("Battle/Text/{0}", (hit ? "Hit" : "Miss")));
			m_BannerImage.sprite = hit ? m_FirstStateSprite : m_SecondStateSprite;
		}
    }
}
