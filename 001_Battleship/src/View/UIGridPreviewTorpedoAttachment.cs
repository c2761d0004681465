/*
 * Previews a torpedo placement on a UIGridView. It draws an outline of the given coordinates (a
 * UIGridPreviewMovableSelection with arrows, rotator and highlight turned off), an arrow icon
 * turned toward the firing direction, and an optional rotation icon. Both icons are created on the
 * grid's top layer, not under this object. Init must run first because it builds the icons and the
 * outline; after that, each setter stores its value and calls UpdateLayout to reposition.
 * Deactivate unregisters from the grid and destroys the outline, both icons and this object.
 */
using UnityEngine;

using Battleship.Data;
using Battleship.View.Grid;
using UnityEngine.UI;
using UnityEngine.Serialization;
using FENLEREN.Utils;

namespace Battleship.View
{
	public class UIGridPreviewTorpedoAttachment : MonoBehaviour, IGridCellGroupAttachment
	{
		/// <summary>
		/// The index i of a matching direction sets the arrow's z rotation to 90*i degrees in
		/// UpdateLayout.
		/// </summary>
		static public Coord[] DIRECTIONS=new Coord[]{new Coord(0,1), new Coord(1,0), new Coord(0,-1), new Coord(-1,0)};
		protected UIGridView m_GridView;
		protected GridAttachmentType m_AttachmentType;
		protected Coord[] m_Coordinates;
		protected Coord m_Location; // Center anchoring
		protected Coord m_Direction; // Direction pointed
		protected Coord.Rotation m_Rotation;
		private UIGridPreviewMovableSelection m_Selection;
		private Image m_Icon;
		private Image m_Rotator;
		private bool m_EnableRotator = false;
		/// <summary>
		/// Sizes are fractions of the grid's cell size and the offset is in cells; with cellSize 80
		/// the arrow is 20 high, and with the rotator on it sits 60 from the location.
		/// </summary>
		private float m_IconScaler = 0.25f;
		private float m_IconOffset = 0.75f;
		private float m_RotatorScaler = 0.55f;
		public Coord[] coordinates {get{return m_Coordinates;}}
		public Coord location {get{return m_Location;}}
		public Coord.Rotation rotation {get{return m_Rotation;}}
		public bool isVisible { get{ return gameObject.activeSelf;}}
		public IGridView gridView{ get{ return m_GridView;}}
		public GridAttachmentType attachmentType { get{ return m_AttachmentType;}}
		public void Init(UIGridView gridView, GridAttachmentType type, Coord[] coordinates){
			m_GridView = gridView;
			m_Coordinates = coordinates;
			m_Rotation = Coord.Rotation.R0;
			m_Location = new Coord();
			m_AttachmentType = type;
			m_Icon = UIGridPreviewMovableSelection.CreateEmptyImage(m_GridView.m_TopLayer, Image.Type.Simple, "NewImage");
			m_Icon.sprite = Resources.Load<Sprite>("Textures/GridAttachments/IconArrow");
			m_Rotator = UIGridPreviewMovableSelection.CreateEmptyImage(m_GridView.m_TopLayer, Image.Type.Simple, "NewImage");
			m_Rotator.sprite = Resources.Load<Sprite>("Textures/GridAttachments/IconRotation");
			m_Rotator.gameObject.SetActive(m_EnableRotator);
			
			SetCoordinates(coordinates);
		}
		/// <summary>
		/// Icons are placed only for a nonzero direction, and a direction not found in DIRECTIONS
		/// falls back to index 0. Width keeps the sprite's aspect ratio: a 64x32 sprite with
		/// cellSize 80 gives an arrow of 40x20.
		/// </summary>
		public void UpdateLayout(){
			float cellSize = m_GridView.cellSize;
			Vector2 startingPosition = m_GridView.GetPositionForCoordinate(m_Location);
			if(m_Direction.MagnitudeSquared()>0){
				int directionDirIndex = 0;
				for(int i=0; i<DIRECTIONS.Length; ++i)
					if(DIRECTIONS[i]==m_Direction)
						directionDirIndex = i;
				Vector2 iconShiftDirection = new Vector2(DIRECTIONS[directionDirIndex].x, DIRECTIONS[directionDirIndex].y);
				// The x component is negated, so direction (1,0) shifts the arrow by -0.75 cells
				// along local x when the rotator is on.
				iconShiftDirection.x = -iconShiftDirection.x;
				m_Icon.transform.localEulerAngles = new Vector3(0,0, 90*directionDirIndex);
				if(m_EnableRotator){
					m_Icon.transform.localPosition = startingPosition+iconShiftDirection*cellSize*m_IconOffset;
				} else {
					m_Icon.transform.localPosition = startingPosition;}
				float imageratio = m_Icon.sprite.rect.width/m_Icon.sprite.rect.height;
				m_Icon.rectTransform.sizeDelta = new Vector2(cellSize*m_IconScaler*imageratio, cellSize*m_IconScaler);
				m_Rotator.transform.localPosition = startingPosition;
				imageratio = m_Rotator.sprite.rect.width/m_Rotator.sprite.rect.height;
				m_Rotator.rectTransform.sizeDelta = new Vector2(cellSize*m_RotatorScaler*imageratio, cellSize*m_RotatorScaler);
			}
			// The outline always gets a zero coordinate and R0, so m_Location moves only the
			// icons.
			if(m_Selection!=null)
				m_Selection.UpdateLayout(m_GridView, new Coord(), Coord.Rotation.R0);
  		}
		/// <summary>
		/// Relies on the outline that SetCoordinates builds during Init.
		/// </summary>
		public void SetValid(bool valid){
			m_Selection.SetValid(valid);
		}
		// IGridAttachment
		public void Deactivate(){
			m_GridView.UnregisterAttachment(this);
			_ClearOutline();
			Destroy(m_Icon.gameObject);
			Destroy(m_Rotator.gameObject);
			Destroy(gameObject);
		}
		private void _ClearOutline(){
			if(m_Selection!=null){
				m_Selection.Destroy();
				m_Selection = null;
			}
		}
		/// <summary>
		/// Returns -1 when there is no outline, otherwise the outline's own result.
		/// </summary>
		public int Contains(Vector2 worldPosition){
			if(m_Selection==null)
				return -1;
			return m_Selection.Contains(worldPosition);
		}
		/// <summary>
		/// The old outline is destroyed before the new one is built, so only one exists at a time.
		/// </summary>
		public void SetCoordinates(Coord[] coordinates){
			m_Coordinates = coordinates;
			_ClearOutline();
			m_Selection = new UIGridPreviewMovableSelection(transform as RectTransform, coordinates, m_GridView);
			m_Selection.EnableArrows(false);
			m_Selection.EnableRotator(false);
			m_Selection.EnableHighlight(false);
			UpdateLayout();
		}
		public void SetLocation(Coord location){
			m_Location = location;
			UpdateLayout();
		}
		/// <summary>
		/// The rotator shows only when it is enabled and this object is active.
		/// </summary>
		public void Set(Coord location, Coord direction, bool enableRotator=false){
			m_Location = location;
			m_Direction = direction;
			m_EnableRotator = enableRotator;
			m_Rotator.gameObject.SetActive(enableRotator&&isVisible);
			UpdateLayout();
		}
		public void SetRotation(Coord.Rotation rotation){
			m_Rotation = rotation;
			UpdateLayout();
		}
		public void SetVisible(bool visible){
			gameObject.SetActive(visible);
			m_Icon.gameObject.SetActive(visible);
			m_Rotator.gameObject.SetActive(m_EnableRotator && visible);
		}
		// IGridCellGroupAttachment
		public void Activate(){
			UpdateLayout();
		}
	}
}
