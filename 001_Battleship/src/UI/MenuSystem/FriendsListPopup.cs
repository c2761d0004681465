/*
 * Lists friends in a scroll view with a loading icon in place until results arrive. Setup spawns
 * the icon and hides the body label; the first CreateEntry, or SetNoFriendsAvailable, destroys it.
 * Clicks on entries are forwarded through OnFriendEntryClicked with the string the entry passes
 * back.
 */
using Battleship.Audio;
using Battleship.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class FriendsListPopup : Popup<FriendsListPopup>
	{
		public delegate void FriendEntryClicked(string s);
		public FriendEntryClicked OnFriendEntryClicked;

		[SerializeField] private ScrollRect 		m_FriendScrollView 	= null;
		[SerializeField] private FBFriendEntry	 	m_FBFriendEntryPrefab   = null;
		[SerializeField] private LoadingIcon	 	m_LoadingIconPrefab   = null;
		private LoadingIcon m_LoadingIcon               = null;

		protected override void Setup()
		{
			base.Setup();

			// spawn loading icon
			if(m_LoadingIcon == null)
			{
				// Created only if none exists, so calling Setup again does not stack spinners.
				m_LoadingIcon = Instantiate(m_LoadingIconPrefab, m_PopupTransform);
				m_LoadingIcon.transform.localPosition = Vector3.zero;
			}
			// The body label stays hidden until SetNoFriendsAvailable puts the empty-list message
			// in it.
			m_BodyLabel.gameObject.SetActive(false);
		}

		private void _OnFriendEntryClicked(string n)
		{
			if(OnFriendEntryClicked != null)
			{
				OnFriendEntryClicked(n);
			}
		}

		public void SetNoFriendsAvailable()
		{
			if (m_LoadingIcon != null)
			{
				Destroy(m_LoadingIcon.gameObject);
				m_LoadingIcon = null;
			}

			m_BodyLabel.text = Utils.GetTranslation("Invite Friends/Text/NoFriendsAvailable");
			m_BodyLabel.gameObject.SetActive(true);
		}

		public void CreateEntry(string id, string name, Sprite avatar, bool wasInvited = false)
		{
			FBFriendEntry newEntry = Instantiate(m_FBFriendEntryPrefab, m_FriendScrollView.content);
			// _OnFriendEntryClicked is passed to the entry so clicks come back through this
			// popup's delegate.
			newEntry.Init(id, name, avatar, _OnFriendEntryClicked, wasInvited);

			// The first entry removes the spinner; later calls find it already null.
			if (m_LoadingIcon != null)
			{
				Destroy(m_LoadingIcon.gameObject);
				m_LoadingIcon = null;
			}
		}

		protected override void Reset()
		{
			base.Reset();
			// Finds the child named "Popup" under contentRectTransform, the transform Setup
			// parents the loading icon to.
			m_PopupTransform = contentRectTransform.Find("Popup");
		}
	}
}
