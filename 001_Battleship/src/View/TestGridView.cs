/*
 * Draws one player's grid as cell views and, for the local player only, that player's fleet as
 * ship views. Construct places the grid at x 0 or x 20 depending on the id. It then creates a cell
 * view for every non-null grid cell in row-major order, followed by the ship views. Refresh pulls
 * in changed data when the player's grid or fleet is flagged dirty, clears those flags, and
 * refreshes every cell and ship view. IsReady stays false until that has happened and every child
 * view reports ready.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.Data.Descriptor;

using Battleship.View.Grid;

using Battleship.Style;

namespace Battleship.View {
	public class TestGridView : MonoBehaviour, IGridView {
		public Battleship.Data.Bounds m_GridBounds;
		bool m_Defence;

		public Transform m_CellPrefab;
		public Transform m_ShipCompartmentPrefab;
		public Transform m_DeployShipSlotPrefab;
		[SerializeField]
		private GridStyle m_GridStyle;

		/// <summary>
		/// Indexed as y * width + x; entries stay null where the grid has no cell, so every loop
		/// checks for null.
		/// </summary>
		public CellView[] m_Cells;
		float m_CellSize = 0.95f;
		float m_CellSpacing = 0.05f;

		/// <summary>
		/// Stays empty for players other than the local one, so the fleet loops then do nothing.
		/// </summary>
		UIPlayerShipView[] m_PlayerFleet = new UIPlayerShipView[0];

		GamePlayer m_Player;
		int m_Id;

		#region IGridView methods

		public GridStyle gridStyle {
			get {
				return m_GridStyle;
			}
		}

		public UIPlayerShipView[] playerShipView {
			get {
				return m_PlayerFleet;
			}
		}

		/// <summary>
		/// Supplies no attachment factory.
		/// </summary>
		public IGridAttachmentFactory attachmentFactory {
			get { 
				return null; 
			}
		}

		#endregion

		public void Construct(int id, bool defence, GamePlayer player)
		{
			m_Id = id;
			m_Player = player;

			Battleship.Data.Grid grid = player.grid;

			m_Defence = defence;

			// Set the object position here
			Vector3 pos = transform.position;
			// Id 0 sits at x 0; every other id sits at x 20.
			pos.x = (m_Id == 0) ? 0 : 20;
			transform.position = pos;

			m_GridBounds = grid.bounds;
			int area = m_GridBounds.w * m_GridBounds.h;

			m_Cells = new CellView[area];

			// Row 0 starts at the top, the grid height times 1 unit up, and later rows go
			// downward. Example: with width 10, i = 23 gives y = 2 and x = 3.
			Vector3 startPos = new Vector3(0, (m_CellSize + m_CellSpacing) * m_GridBounds.h);
			for (int i = 0; i < area; i++)
			{
				int y = i / m_GridBounds.w;
				int x = i % m_GridBounds.w;
				
				if (grid[y, x] != null)
				{
					// Each cell gets its data, its defence flag and its style before the first
					// Refresh, so it draws with them.
					m_Cells[i] = Instantiate(m_CellPrefab, transform).GetComponent<CellView>();
					m_Cells[i].transform.localPosition = startPos + new Vector3((m_CellSize + m_CellSpacing) * x, -(m_CellSize + m_CellSpacing) * y);
					m_Cells[i].transform.localScale = new Vector3(m_CellSize, m_CellSize, m_Cells[i].transform.localScale.z);
					m_Cells[i].data = grid[y, x];
					m_Cells[i].defence = m_Defence;
					m_Cells[i].gridStyle = m_GridStyle;

					m_Cells[i].Refresh(true);
				}
			}

			CreatePlayerFleet();
		}

		void CreatePlayerFleet() {
			GamePlayer localPlayer = GameController.Instance.GetGame().GetLocalPlayer();
			if (m_Player.playerId != localPlayer.playerId) {
				// dont need / want to create attacking player ship views, as their battlefield is populate by a hit, response from the game service
			
				return;
			}

			// Destroys the existing ship objects before the array is replaced, so repeated calls
			// leave no old ships behind.
			ClearPlayerFleet();

			m_PlayerFleet = new UIPlayerShipView[m_Player.fleet.Length];
			{
				for (int i = 0; i < m_Player.fleet.Length; i++) {
					var playerShipViewGO = new GameObject ("Ship");
					playerShipViewGO.transform.parent = transform;
					playerShipViewGO.transform.rotation = new Quaternion ();
					playerShipViewGO.transform.localPosition = new Vector3 ();
					playerShipViewGO.transform.localScale = new Vector3 (1, 1, 1);

					var playerShipView = playerShipViewGO.AddComponent<UIPlayerShipView> ();
					// Ship views are created with input disabled.
					playerShipView.Init ((UIGridView)(IGridView)this, m_Player.fleet [i]);
					playerShipView.EnableInput (false);
					m_PlayerFleet [i] = playerShipView;
				}
			}
		}

		/// <summary>
		/// Does not empty the array; its only caller replaces it straight afterwards.
		/// </summary>
		void ClearPlayerFleet() {
			for (int i = 0; i < m_PlayerFleet.Length; i++) {
				Destroy (m_PlayerFleet [i].gameObject);
			}
		}

		/// <summary>
		/// Cells and ship views are destroyed before this object.
		/// </summary>
		public void Destroy()
		{
			for (int i = 0; i < m_Cells.Length; i++)
			{
				if (m_Cells[i] != null)
				{
					m_Cells[i].Destroy();
				}
			}			

			for (int i = 0; i < m_PlayerFleet.Length; i++) {
				m_PlayerFleet [i].Destroy ();
			}

			Destroy(gameObject);
		}

		public ICellView GetCellByCoordinate(Coord coord)
		{
			for (int i = 0; i < m_Cells.Length; i++)
			{
				// Linear search that compares each cell's coordinate, so the cost grows with the
				// grid area; GetCellByLocation does the same but returns the concrete type.
				if (m_Cells[i] != null && m_Cells[i].data.id == coord)
				{
					return m_Cells[i];
				}
			}

			return null;
		}

		public CellView GetCellByLocation(Coord coord) {
			for (int i = 0; i < m_Cells.Length; i++) {
				if (m_Cells [i] != null && m_Cells [i].data.id == coord) {
					return m_Cells [i];
				}
			}

			return null;
		}

		/// <summary>
		/// Always returns null; lookup by world position is not supported here.
		/// </summary>
		public ICellView GetCellByPosition(Vector2 worldPosition)
		{
			return null;
		}

		public bool IsReady()
		{
			// A dirty grid has data that has not yet been copied into the cells, so the view
			// cannot be ready before Refresh runs.
			if (m_Player.grid.IsDirty)
			{
				return false;
			}

			for (int i = 0; i < m_Cells.Length; i++)
			{
				if (m_Cells[i] != null && !m_Cells[i].IsReady())
				{
					return false;
				}
			}

			for (int i = 0; i < m_PlayerFleet.Length; i++) {
				if (!m_PlayerFleet [i].IsReady ()) {
					return false;
				}
			}
				
			return true;
		}

		public void Refresh(bool instant)
		{
			if(m_Player.grid.IsDirty)
			{
				// Reads the bounds again and reassigns each non-null cell's data using the same
				// row-major index as Construct.
				m_GridBounds = m_Player.grid.bounds;
				int area = m_GridBounds.h * m_GridBounds.w;

				for (int i = 0; i < area; i++)
				{
					int y = i / m_GridBounds.w;
					int x = i % m_GridBounds.w;
					
					if (m_Player.grid[y, x] != null)
					{
						m_Cells[i].data = m_Player.grid[y, x];
						m_Cells[i].Refresh(instant);
					}
				}

				// Update Ship State
				for (int i = 0; i < m_PlayerFleet.Length; i++) {
					// Ship views are updated by fleet index, so the fleet order must match the
					// order used when the views were created.
					m_PlayerFleet [i].SetShip (m_Player.fleet [i]);
				}

				// The flag is cleared only after the copy, so IsReady can become true no earlier
				// than this Refresh.
				m_Player.grid.IsDirty = false;
			}
			// Fleet rebuilds happen only for the local player, matching the check in
			// CreatePlayerFleet.
			if(m_Player.playerId == GameController.Instance.GetGame().GetLocalPlayer().playerId) { 
				if (m_Player.FleetDirty) {
					CreatePlayerFleet ();
					m_Player.FleetDirty = false;
				}
			}

			// Every cell and ship view is refreshed on every call, with instant passed through,
			// even when nothing is dirty.
			for (int i = 0; i < m_Cells.Length; i++)
			{
				if (m_Cells[i] != null)
				{
					m_Cells[i].Refresh(instant);
				}
			}

			for (int i = 0; i < m_PlayerFleet.Length; i++) {
				m_PlayerFleet [i].Refresh (instant);
			}
		}

		#region IGridView

		public GridStyle GetStyle() {
			return m_GridStyle;
		}
		#endregion
	}
}
