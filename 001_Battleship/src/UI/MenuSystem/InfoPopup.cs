/*
 * Shows a simple message popup with an optional action bound to its dismiss button.
 */
using Battleship.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class InfoPopup : Popup<InfoPopup>
	{
		public static InfoPopup ShowPopup(string header, string body, System.Action act)
		{
			AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundCarouselTicker);

			// The ticker sound plays before the popup is shown; the callback is bound afterwards
			// on the returned instance.
			InfoPopup newInfoPopup = Popup<InfoPopup>.Show(new PopupArgs(header, body)) as InfoPopup;
			newInfoPopup.SetCallback(act);


			return newInfoPopup;
		}

		private void SetCallback(System.Action act)
		{
			// Runtime listeners are replaced each time, so callbacks from earlier shows do not
			// fire; with a null act none are added.
			m_DismissButton.onClick.RemoveAllListeners();
			if (act != null)
			{
				m_DismissButton.onClick.AddListener(() => { act(); });
			}
		}
	}
}
