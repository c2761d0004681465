/*
 * Builds the visual markers that sit on a UI grid: move previews, placed items, hit and miss pegs,
 * and highlights. Each is returned through the grid attachment interfaces. Most methods use one of
 * three patterns. One creates a bare RectTransform object under the view's top layer and adds a
 * specialised preview component. Another instantiates the view's generic cell or cell-group prefab
 * and gives it a sprite or colour. The third constructs the attachment object directly. In each
 * pattern the attachment is registered with the shared UIGridView, then initialised, then
 * activated before it is returned.
 */
using UnityEngine;
using Battleship.View.Grid;
using Battleship.Data;

namespace Battleship.View
{
    /// <summary>
    /// Factory bound to one UIGridView: every object it makes goes into that view's layers and
    /// registry, and the view's cellSize and coordinate mapping place it.
    /// </summary>
    public class UIGridAttachmentFactory : IGridAttachmentFactory
    {
        /// <summary>
        /// Set once by the constructor and never replaced. It supplies the parent layers, the
        /// generic prefabs and the registry for every create call.
        /// </summary>
        private UIGridView m_GridView;

        public UIGridAttachmentFactory(UIGridView gridView)
        {
            m_GridView = gridView;
        }

        /// <summary>
        /// Exposes the same view as an IGridView, so callers can reach the grid the attachments
        /// belong to.
        /// </summary>
        public IGridView gridView
        {
            get
            {
                return m_GridView;
            }
        }

        /// <summary>
        /// Bare-object pattern: an empty UI object is made, placed under the top layer, given the
        /// mine preview component, then registered, initialised at cellId and activated.
        /// </summary>
        public IGridCellAttachment CreateMinePreview(Coord cellId)
        {
            // Passing typeof(RectTransform) makes the object a UI element from the start; the cell
            // attachment layout reads transform as a RectTransform.
            GameObject gameObject = new GameObject("MinePreview", typeof(RectTransform));
            // SetParent keeps the world position by default, which alters local scale and position
            // to compensate for the parent. The next two lines reset them, so the object starts at
            // the parent's origin at unit scale.
            gameObject.transform.SetParent(m_GridView.m_TopLayer);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;

            UIGridPreviewMineAttachment attachment = gameObject.AddComponent<UIGridPreviewMineAttachment>();
            // Registration comes before Init and Activate; the other creating methods keep the
            // same order.
            m_GridView.RegisterAttachment(attachment);

            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_MINE, cellId);
            // For a UIGridCellAttachment, Activate reruns UpdateLayout, which sizes the object to
            // cellSize and moves it to the position of cellId.
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateSingleShotPreview(Coord cellId)
        {
            GameObject gameObject = new GameObject("SingleShotPreview", typeof(RectTransform));
            gameObject.transform.SetParent(m_GridView.m_TopLayer);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;

            UIGridPreviewSingleShotAttachment attachment = gameObject.AddComponent<UIGridPreviewSingleShotAttachment>();
            m_GridView.RegisterAttachment(attachment);

            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_SINGLE_SHOT, cellId);
            attachment.Activate();

            return attachment;
        }

        /// <summary>
        /// Prefab pattern: the generic cell prefab must carry a UIGridCellAttachment on its root,
        /// or GetComponent returns null and Init fails.
        /// </summary>
        public IGridCellAttachment CreateMineAttachment(Coord cellId)
        {
            // Instantiate with a parent places the copy directly under the top layer, so no
            // SetParent or reset is needed here.
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            // Resources.Load searches Resources folders and returns null when the path is missing.
            // The sprite is looked up again on every call.
            attachment.Init(m_GridView, GridAttachmentType.ATTACHED_MINE, cellId, Resources.Load<Sprite>("Textures/GridAttachments/PegMinePlaced"));
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateSonarPreview(Coord cellId)
        {
            GameObject gameObject = new GameObject("SonarPreview", typeof(RectTransform));
            gameObject.transform.SetParent(m_GridView.m_TopLayer);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;

            UIGridPreviewSonarAttachment attachment = gameObject.AddComponent<UIGridPreviewSonarAttachment>();
            m_GridView.RegisterAttachment(attachment);

            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_SONAR, cellId);
            attachment.Activate();

            return attachment;
        }

        /// <summary>
        /// No GameObject is created or parented here; the sonar attachment is constructed directly
        /// and then goes through the same register, Init and Activate order.
        /// </summary>
        public IGridCellAttachment CreateSonarAttachment(Coord cellId)
        {
            UIGridSonarAttachment attachment = new UIGridSonarAttachment();
            m_GridView.RegisterAttachment(attachment);
            attachment.Init(m_GridView, GridAttachmentType.ATTACHED_SONAR, cellId);
            attachment.Activate();

            return attachment;
        }

        /// <summary>
        /// Cell-group preview. Init receives only the relative offsets, and the placement comes
        /// from the SetLocation call after Activate.
        /// </summary>
        public IGridCellGroupAttachment CreateBombPreview(Coord[] coordinates, Coord location, Coord.Rotation rotation)
        {
            GameObject gameObject = new GameObject("BombPreview", typeof(RectTransform));
            gameObject.transform.SetParent(m_GridView.m_TopLayer);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;

            UIGridPreviewBombAttachment attachment = gameObject.AddComponent<UIGridPreviewBombAttachment>();
            m_GridView.RegisterAttachment(attachment);

            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_BOMB, coordinates);
            attachment.Activate();
            // Applied last, so the group's final layout uses this location rather than whatever
            // Init and Activate set up.
            attachment.SetLocation(location);

            return attachment;
        }

        /// <summary>
        /// Uses the same bomb preview component and PREVIEW_BOMB type as CreateBombPreview. It
        /// differs only by the accented highlight.
        /// </summary>
        public IGridCellGroupAttachment CreateArchersPreview(Coord[] coordinates, Coord location, Coord.Rotation rotation)
        {
            GameObject gameObject = new GameObject("ArchersPreview", typeof(RectTransform));
            gameObject.transform.SetParent(m_GridView.m_TopLayer);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;

            UIGridPreviewBombAttachment attachment = gameObject.AddComponent<UIGridPreviewBombAttachment>();
            m_GridView.RegisterAttachment(attachment);

            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_BOMB, coordinates);
            // Takes the fifth offset, so coordinates needs at least five entries or this throws
            // IndexOutOfRangeException. It is set before Activate.
            attachment.SetAccentedHighlight(coordinates[4]);
            attachment.Activate();
            attachment.SetLocation(location);

            return attachment;
        }

        /// <summary>
        /// Same bare-object pattern with the airstrike component; unlike the bomb and archers
        /// previews, no SetLocation follows Activate.
        /// </summary>
        public IGridCellGroupAttachment CreateAirstrikePreview(Coord[] coordinates, Coord location, Coord.Rotation rotation)
        {
            GameObject gameObject = new GameObject("AirstrikePreview", typeof(RectTransform));
            gameObject.transform.SetParent(m_GridView.m_TopLayer);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;

            UIGridPreviewAirstrikeAttachment attachment = gameObject.AddComponent<UIGridPreviewAirstrikeAttachment>();
            m_GridView.RegisterAttachment(attachment);

            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_AIRSTRIKE, coordinates);
            attachment.Activate();

            return attachment;
        }

        public IGridCellGroupAttachment CreateTorpedoPreview(Coord[] coordinates, Coord location, Coord.Rotation rotation)
        {
            GameObject gameObject = new GameObject("TorpedoPreview", typeof(RectTransform));
            gameObject.transform.SetParent(m_GridView.m_TopLayer);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;

            UIGridPreviewTorpedoAttachment attachment = gameObject.AddComponent<UIGridPreviewTorpedoAttachment>();
            m_GridView.RegisterAttachment(attachment);

            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_TORPEDO, coordinates);
            attachment.Activate();

            return attachment;
        }

        /// <summary>
        /// Prefab pattern with the GridCellSelected sprite, shown untinted.
        /// </summary>
        public IGridCellAttachment CreateSalvoPreview(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_SALVO, cellId, Resources.Load<Sprite>("Textures/GridAttachments/GridCellSelected"));
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateSurgicalStrikePreview(Coord cellId)
        {
            GameObject gameObject = new GameObject("SurgicalStrikePreview", typeof(RectTransform));
            gameObject.transform.SetParent(m_GridView.m_TopLayer);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;

            UIGridPreviewSurgicalStrikeAttachment attachment = gameObject.AddComponent<UIGridPreviewSurgicalStrikeAttachment>();
            m_GridView.RegisterAttachment(attachment);

            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_SURGICAL_STRIKE, cellId);
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateRadarPreview(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            // Colour pattern: Color32(0, 0, 255, 128) is pure blue with alpha 128 of 255, about
            // 50% opacity. The shield, corvus, near-miss detector and decoy markers below use the
            // same tint.
            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_RADAR, cellId, new Color32(0, 0, 255, 128));
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateShieldPreview(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_SHIELD, cellId, new Color32(0, 0, 255, 128));
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateShieldAttachment(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            // Same prefab, tint and cellId as the shield preview; only the attachment type
            // differs.
            attachment.Init(m_GridView, GridAttachmentType.ATTACHED_SHIELD, cellId, new Color32(0, 0, 255, 128));
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateCorvusPreview(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_CORVUS, cellId, new Color32(0, 0, 255, 128));
            attachment.Activate();

            return attachment;
        }

        public IGridAttachment CreateJammerPreview()
        {
            return null;
        }

        /// <summary>
        /// Uses the generic cell-group prefab and its five-argument Init. That Init builds one
        /// child cell marker per offset on the ship layer. It stores location with rotation fixed
        /// at R0, and Activate then lays the children out at location plus each offset.
        /// </summary>
        public IGridCellGroupAttachment CreateGuidedProjectilesPreview(Coord[] coordinates, Coord location)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellGroupAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellGroupAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellGroupAttachment>();

            m_GridView.RegisterAttachment(attachment);
            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_GUIDED_PROJECTILES, coordinates, location, Coord.Rotation.R0);
            attachment.Activate();

            return attachment;
        }

        public IGridCellGroupAttachment CreateProjectilesPreview(Data.Coord[] coordinates)
        {
            // Bare-object pattern with the projectiles component; only the offsets are passed in.
            GameObject gameObject = new GameObject("ProjectilesPreview", typeof(RectTransform));
            gameObject.transform.SetParent(m_GridView.m_TopLayer);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;

            UIGridPreviewProjectilesAttachment attachment = gameObject.AddComponent<UIGridPreviewProjectilesAttachment>();
            m_GridView.RegisterAttachment(attachment);

            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_PROJECTILES, coordinates);
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateNearMissDetectorPreview(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_NEAR_MISS_DETECTOR, cellId, new Color32(0, 0, 255, 128));
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateDecoyPreview(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            attachment.Init(m_GridView, GridAttachmentType.PREVIEW_DECOY, cellId, new Color32(0, 0, 255, 128));
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateDecoyAttachment(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            // The placed decoy reuses the decoy preview's tint; only the attachment type differs.
            attachment.Init(m_GridView, GridAttachmentType.ATTACHED_DECOY, cellId, new Color32(0, 0, 255, 128));
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateCellHighlight(Coord cellId)
        {
            // Unlike the other single-cell markers, this one goes under m_SlightlyAboveCellLayer
            // instead of the top layer.
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_SlightlyAboveCellLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            // Alpha 89 of 255 is about 35% opacity, fainter than the 128 tint used by the preview
            // markers.
            attachment.Init(m_GridView, GridAttachmentType.HIGHLIGHT_TYPE, cellId, new Color32(35, 158, 255, 89));
            attachment.Activate();

            return attachment;
        }

        public IGridCellGroupAttachment CreateCellGroupHighlight(Coord[] cells)
        {
            // Constructed directly like the sonar attachment, with no GameObject made here.
            // Registration still precedes Init, and Activate comes last.
            UIGridPreviewHighlights highlights = new UIGridPreviewHighlights();
            m_GridView.RegisterAttachment(highlights);
            highlights.Init(m_GridView, GridAttachmentType.HIGHLIGHT_TYPE, cells);

            highlights.Activate();

            return highlights;
        }

        public IGridCellAttachment CreateCellHitAttachment(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            // Hit, miss and mine-hit markers all use the generic prefab and differ only in the peg
            // sprite they load.
            attachment.Init(m_GridView, GridAttachmentType.ATTACHED_CELL_HIT, cellId, Resources.Load<Sprite>("Textures/GridAttachments/PegRed"));
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateCellMissAttachment(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            attachment.Init(m_GridView, GridAttachmentType.ATTACHED_CELL_MISS, cellId, Resources.Load<Sprite>("Textures/GridAttachments/PegWhite"));
            attachment.Activate();

            return attachment;
        }

        public IGridCellAttachment CreateMineHitAttachment(Coord cellId)
        {
            Transform attachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_TopLayer);
            UIGridCellAttachment attachment = attachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

            m_GridView.RegisterAttachment(attachment);
            attachment.Init(m_GridView, GridAttachmentType.ATTACHED_CELL_MISS, cellId, Resources.Load<Sprite>("Textures/GridAttachments/PegMineHit"));
            attachment.Activate();

            return attachment;
        }
    }
}
