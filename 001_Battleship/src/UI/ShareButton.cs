/*
 * A share button showing a code; it can be dimmed and made non-interactable, and during loading
 * its text is hidden and a spinner is shown under the label. Start always sets the Android icon.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Battleship.UI
{
	public class ShareButton : MonoBehaviour
	{
		[SerializeField]
		private Button m_ButtonComponent = null;

		[SerializeField]
		private CanvasGroup m_CanvasGroup = null;

		[SerializeField]
		private TextMeshProUGUI m_CodeLabel = null;

		[SerializeField]
		private Image m_IconImage = null;

		[SerializeField]
		private Sprite m_IOSIcon = null;

		[SerializeField]
		private Sprite m_AndroidIcon = null;

		[SerializeField]
		private LoadingIcon m_LoadingIconPrefab = null;

		LoadingIcon m_LoadingIcon = null;

		private void Start()
		{
			m_IconImage.sprite = m_AndroidIcon;
		}

		public void SetInteractable(bool interactable)
		{
			m_ButtonComponent.interactable = interactable;
			// Non-interactable buttons are dimmed to 70% opacity.
			m_CanvasGroup.alpha = interactable ? 1f : 0.7f;
		}

		public void SetLoading(bool loading)
		{
			// Only the text component is disabled, so the spinner made as a child of the label
			// stays visible.
			m_CodeLabel.enabled = !loading;
			if(loading)
			{
				// A single spinner is kept and reused across repeated loading calls; its scale is
				// reset to 0.6 each time.
				if(m_LoadingIcon == null)
				{
					m_LoadingIcon = Instantiate<LoadingIcon>(m_LoadingIconPrefab, m_CodeLabel.transform);
				}

				m_LoadingIcon.transform.localScale = Vector3.one * 0.6f;
			}
			else if(m_LoadingIcon != null)
			{
				// The reference is cleared after destroying so the next loading call creates a
				// fresh spinner.
				Destroy(m_LoadingIcon.gameObject);
				m_LoadingIcon = null;
			}
		}

		public void SetCode(string code)
		{
			m_CodeLabel.text = code;
		}
	}
}
