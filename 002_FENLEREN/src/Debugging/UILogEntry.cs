/*
 * Fills one log-window row: the title shows the message, tinted by type. A trace is appended to
 * the content text that the button toggles; without a trace, the content is removed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace FENLEREN.Debugging
{
	// Displayed inside the UI log window
	public class UILogEntry : MonoBehaviour
	{
		[SerializeField]
		TextMeshProUGUI			m_Title;
		[SerializeField]
		TextMeshProUGUI			m_Content;
		[SerializeField]
		Button					m_Button;

		public void Set(string log, string type, string trace = "")
		{
			m_Title.text = log;

			// Handle error messages
			if (type == "Warning") {
				m_Title.color = Color.yellow;
			}

			if (type == "Error" || type == "Exception") {
				m_Title.color = Color.red;
			}

			// Set trace (if available)
			if (trace != string.Empty) {
				m_Content.text += "\n" + trace;
				// Each call with a trace adds another toggle listener.
				m_Button.onClick.AddListener(() =>
					{
						m_Content.gameObject.SetActive(!m_Content.gameObject.activeSelf);
					});
			} else {
				Destroy(m_Content.gameObject);
				m_Button.interactable = false;
			}
		}
	}
}
