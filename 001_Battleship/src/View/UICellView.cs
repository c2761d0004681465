/*
 * Paints one grid cell's image in the colour that GridStyle picks for its Cell data and defence
 * flag. For probed cells it also keeps a sonar attachment whose text is the count of intact
 * compartments near the cell. Refresh repaints the cell and leaves m_Ready true, while IsReady
 * compares what is shown with what the style and GridLogic give now, so a caller can poll whether
 * the display has caught up with the data. A peg attachment is handed in through SetPeg and torn
 * down through DestroyPeg.
 */
using System;
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using Battleship.Style;
using Battleship.View.Grid;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.View
{
	public class UICellView : MonoBehaviour, ICellView
	{
		[SerializeField]
		private TextMeshProUGUI 	m_Text;
		[SerializeField]
		private Image			m_CellImage;
		public Cell		m_Data;
		public UIGridView gridView;
		public GridStyle gridStyle;
		public bool defence;
		bool			m_Animating = false;
		UIGridCellAttachment		m_Peg;
		bool			m_Ready = true;
		public Cell data {
			get { return m_Data;}
			set { m_Data = value;}
		}
		public UIGridCellAttachment peg {
			get { return m_Peg;}
		}
		public RectTransform rectTransform {get;set;}
		/// <summary>
		/// For attacked states (hit, miss, exploded mine, broken shield, hit decoy) the image is
		/// repainted only while m_Ready is false and no animation runs; m_Ready is false when set
		/// just above or when left false by IsReady. Every other state is always repainted, and
		/// every path ends with m_Ready true.
		/// </summary>
		public void Refresh(bool instant){
			if((m_CurrentColor != (Color)gridStyle.GetCellColour(defence, this)) && !instant)
				m_Ready = false;
			if(data.state == Cell.State.HIT || data.state==Cell.State.MISS || 
				data.state == Cell.State.EXPLODED_MINE || data.state==Cell.State.BROKEN_SHIELD || data.state==Cell.State.HIT_DECOY){
				if(!m_Ready && !m_Animating){
					if(data.state!=Cell.State.UNATTACKED && data.state!=Cell.State.MINE && data.state!=Cell.State.SHIELD) {
						m_Animating = true;
						_UpdateCellColour();
						m_Animating = false;
						m_Ready = true;
					
					} else {
						_UpdateCellColour();
						m_Ready = true;
					}
				}
			} else {
				_UpdateCellColour();
				m_Ready = true;
			}
			m_Ready = true;
		}
		public void SetPeg(UIGridCellAttachment att){
			m_Peg = att;
		}
		public void UpdateCellColour(){ _UpdateCellColour();}
		public void DestroyPeg(){
			// A cell struck by an action without a shot feedback (guided projectiles, corvus) holds no peg.
			if(m_Peg == null) return;
			m_Peg.Deactivate();
			m_Peg = null;
		}
		public void Destroy(){
			GameObject.Destroy(gameObject);
		}
		/// <summary>
		/// Exact per-channel comparison with no tolerance, so any float difference counts as a
		/// change in IsReady.
		/// </summary>
		private bool ColorsEqual(Color a, Color b){
			if(a.r!=b.r || a.g!=b.g || a.b!=b.b || a.a!=b.a)
				return false;
			return true;
		}
		/// <summary>
		/// A PROBE cell is ready only when its first sonar attachment exists and shows the current
		/// intact count within ActionSonar.Range; other cells need the painted colour to equal the
		/// style colour. A mismatch sets m_Ready false, and it stays false until Refresh or
		/// _OnDelayPassed sets it true.
		/// </summary>
		public bool IsReady(){
				if(data.state == Cell.State.PROBE){
					List<IGridCellAttachment> attachments = gridView.GetCellAttachments(data.id, GridAttachmentType.ATTACHED_SONAR);
					if(attachments.Count==0){
						m_Ready = false;
					} else {
						UIGridSonarAttachment attachment = attachments[0] as UIGridSonarAttachment;
						int numIntact = GridLogic.GetNumIntactCompartmentsNearLocation(data.grid, data.id, ActionSonar.Range, true);
						if(attachment.text != numIntact.ToString())
							m_Ready = false;
					}
				} else if(!ColorsEqual(m_CurrentColor, (Color)gridStyle.GetCellColour(defence, this)))
					m_Ready = false;
			return m_Ready;
		}
		// Instant refresh functions
		Color	m_CurrentColor = Color.white;
		/// <summary>
		/// For PROBE cells this creates a sonar attachment only when none exists and otherwise
		/// reuses the first one, so repeated calls rewrite the text of a single attachment.
		/// </summary>
		private void _UpdateCellColour(){
			m_CurrentColor = (Color)gridStyle.GetCellColour(defence, this);
			m_CellImage.color = m_CurrentColor;
			if(data.state == Cell.State.PROBE){
				IGridCellAttachment attachment = null;
				List<IGridCellAttachment> attachments = gridView.GetCellAttachments(data.id, GridAttachmentType.ATTACHED_SONAR);
				if(attachments.Count==0){
					attachment = gridView.attachmentFactory.CreateSonarAttachment(data.id);
					attachment.SetLocation(data.id);
				} else {
					attachment = attachments[0];
				}
				UIGridSonarAttachment sonarAttachment = attachment as UIGridSonarAttachment;
				sonarAttachment.SetText(GridLogic.GetNumIntactCompartmentsNearLocation(data.grid, data.id, ActionSonar.Range, true).ToString());
			}
		}
		/// <summary>
		/// Unity's overloaded null check skips the body once the component is destroyed; otherwise
		/// the cell repaints and stays not ready until _OnDelayPassed runs after the 0.7 delay.
		/// </summary>
		void _OnAnimationFinished(){
			if(this!=null){
				_UpdateCellColour();
				FENLEREN.Singleton<FENLEREN.Utils.CoroutineExecutor>.Instance.DelayedExecute(_OnDelayPassed, 0.7f);
			}
		}
		void _OnDelayPassed(){
			m_Ready = true;
			m_Animating = false;
		}
		public void Highlight(bool highlight){
		}		
		/// <summary>
		/// The world point is moved into the cell's local space and tested against its rect.
		/// </summary>
		public bool Contains(Vector2 worldPosition){
			Vector2 retranslatedPosition = transform.InverseTransformPoint(worldPosition);
			RectTransform rt = transform as RectTransform;
			return rt.rect.Contains(retranslatedPosition);
		}
		

	}
}
