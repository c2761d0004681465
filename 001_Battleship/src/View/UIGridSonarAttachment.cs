/*
 * Wraps an instance of the grid's generic cell attachment prefab, placed on the top layer, as a
 * white sonar peg with a text label. Location, visibility, hit tests and layout all forward to
 * that inner component; UICellView writes the intact-compartment count into its text.
 */
using UnityEngine.UI;

using Battleship.Data;
using Battleship.View.Grid;
using UnityEngine;
using TMPro;

namespace Battleship.View
{
	public class UIGridSonarAttachment : IGridCellAttachment
	{
		protected UIGridView m_GridView;
		protected Coord m_Location; // Center anchoring
		protected GridAttachmentType m_AttachmentType;
		protected UIGridCellAttachment m_Attachment;
		public Coord location {get{return m_Location;}}
		public IGridView gridView{ get{ return m_GridView;}}
		public GridAttachmentType attachmentType { get{ return m_AttachmentType;}}
		public bool isVisible { get{ return m_Attachment.isVisible;}}
		public string text {get{ return m_Attachment.text;}}

		/// <summary>
		/// Must run before any other member, since each of them dereferences m_Attachment.
		/// </summary>
		public void Init(UIGridView gridView, GridAttachmentType type, Coord location){
			m_GridView = gridView;
			m_Location = location;
			m_AttachmentType = type;
			Transform newAttachment = GameObject.Instantiate(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
			m_Attachment = newAttachment.GetComponent<UIGridCellAttachment>();
			m_Attachment.Init(gridView, type, location, Color.white);
			m_Attachment.SetImage( Resources.Load<Sprite>("Textures/GridAttachments/PegSonar"));
			m_Attachment.SetColour(Color.white);
			m_Attachment.SetLocation(location);
		
		}
		public void SetText(string text){
			m_Attachment.SetText(text);
		}
		// IGridAttachment
		public void Deactivate(){
			m_GridView.UnregisterAttachment(this);
			GameObject.Destroy(m_Attachment.gameObject);	
		}
		public bool Contains(Vector2 worldPosition){
			return m_Attachment.Contains(worldPosition);
		}
		/// <summary>
		/// Stores the location, moves the inner attachment, then relays out.
		/// </summary>
		public void SetLocation(Coord location){
			m_Location = location;
			m_Attachment.SetLocation(location);
			UpdateLayout();
		}
		public void SetVisible(bool visible){
			m_Attachment.SetVisible(visible);
		}
		// IGridCellAttachment
		public void Activate(){
			UpdateLayout();
			m_Attachment.Activate();
		}
		public void UpdateLayout(){
			m_Attachment.UpdateLayout();
		}
  }
}
