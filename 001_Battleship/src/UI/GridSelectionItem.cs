/*
 * Button for picking an arena type on the grid selection screen. It shows the type and grid size
 * in a label beside a GridPreview, and passes its type string to a callback when clicked. Awake
 * wires the click. Init stores the type and callback, writes the label and finds the preview.
 * UpdateArenaDetails fills the preview, so it must run after Init. Selected and disabled flags
 * combine bitwise, and each change redraws the sprite and sets whether the button can be clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Battleship.Data;
using Battleship.Data.Descriptor;
using Battleship.UI.Elements;

namespace Battleship.UI
{
	public class GridSelectionItem : MonoBehaviour, IControlState
	{

		#region Enums


		/// <summary>
		/// SetSelected and SetDisabled set bits 1 and 2, so an item that is both selected and
		/// disabled has value 3.
		/// </summary>
		[Flags]
		public enum StateFlags
		{
			None = 0,
			Selected = 1,
			Disabled = 2,
			SelectedAndDisabled = 4
		}

		#endregion

		#region Unity Inspector Variables

		// For grid selection screen, what type of arena are we displaying
		[SerializeField]
		private TextMeshProUGUI m_TypeLabel;

		[SerializeField]
		private Sprite m_ActiveSprite;

		[SerializeField]
		private Sprite m_DefaultSprite;

		[SerializeField]
		private Sprite m_DisabledSprite;

		#endregion

		#region Member Variables

		private Button m_Button;
		private Action<string> m_TypeSelectedCallback;
		private string m_ArenaType;
		private StateFlags m_State;

		// Grid Preview
		private GridPreview m_GridPreview;

		#endregion

		#region Unity Methods

		/// <summary>
		/// Init calls UpdateState, which uses m_Button, so this lookup must already have happened.
		/// </summary>
		private void Awake()
		{
			m_Button = GetComponent<Button>();
			m_Button.onClick.AddListener(_OnTypeSelected);
		}

		#endregion

		#region Public Methods

		public void Init(string type, Action<string> buttonCb)
		{
			m_ArenaType = type;
			m_TypeSelectedCallback = buttonCb;
			m_State = StateFlags.None;

			UpdateState();

			// The label shows the translated classic name, then 10x10 in smaller text via the
			// TextMeshPro size tag.
			m_TypeLabel.text = string.Format("{0}\n<size=35>{1}x{2}</size>", Utils.GetTranslation("ArenaSelection/Button/Classic"), 10, 10);

			// Needs a direct child named GridPreview; if that child lacks the component, one is
			// added here.
			Transform gp = transform.Find("GridPreview");
			m_GridPreview = gp.GetComponent<GridPreview>();

			// if preview does not exist, attach one to this object as a preview for the arena type
			if (m_GridPreview == null)
			{
				m_GridPreview = gp.gameObject.AddComponent<GridPreview>();
			}
			m_GridPreview.m_ButtonColours = true;
		}

		public void UpdateArenaDetails(string arenaId)
		{
			// The classic type always previews the Classic arena and keeps the label from Init,
			// ignoring arenaId. Any other type loads arenaId and relabels from its bounds, so w 12
			// and h 8 give 12x8.
			if (m_ArenaType == "classic")
			{
				ArenaDesc prev = DataStore.LoadArenaDesc("Classic");
				m_GridPreview.Init(prev);
			}
			else
			{
				ArenaDesc prev = DataStore.LoadArenaDesc(arenaId);
				m_TypeLabel.text = string.Format("{0}\n<size=35>{1}x{2}</size>", Utils.GetTranslation("ArenaSelection/Button/Enhanced"), prev.bounds.w, prev.bounds.h);
				m_GridPreview.Init(prev);
			}
		}

		private void _OnTypeSelected()
		{
			if (m_TypeSelectedCallback != null)
			{
				m_TypeSelectedCallback(m_ArenaType);
			}
		}

		/////////////////////////////////////
		#region IControlState

		public void SetSelected(bool selected)
		{
			if (selected)
			{
				SetFlag((int)StateFlags.Selected);
			}
			else
			{
				UnsetFlag((int)StateFlags.Selected);
			}
		}

		public void SetDisabled(bool disabled)
		{
			if (disabled)
			{
				SetFlag((int)StateFlags.Disabled);
			}
			else
			{
				UnsetFlag((int)StateFlags.Disabled);
			}
		}

		private void UpdateState()
		{
			switch (m_State)
			{
				case StateFlags.None:
					m_Button.image.sprite = m_DefaultSprite;
					m_Button.interactable = true;
					break;
				case StateFlags.Selected:
					m_Button.image.sprite = m_ActiveSprite;
					m_Button.interactable = true;
					break;
				case StateFlags.Disabled:
				// Disabled overrides selection: either value shows the disabled sprite and makes
				// the button not clickable.
				case StateFlags.Selected | StateFlags.Disabled:
					m_Button.image.sprite = m_DisabledSprite;
					m_Button.interactable = false;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// enumIndex is cast straight to the flags, so SetFlag(2) on a selected item yields 3.
		/// </summary>
		public void SetFlag(int enumIndex)
		{
			StateFlags flag = (StateFlags)enumIndex;
			m_State |= flag;

			UpdateState();
		}

		public void UnsetFlag(int enumIndex)
		{
			StateFlags flag = (StateFlags)enumIndex;
			m_State &= ~flag;

			UpdateState();
		}

		#endregion
		/////////////////////////////////////

		#endregion
	}
}
