/*
 * A preview marker that sits 0.1 units above one grid cell, textured by the preview type. Awake
 * caches the renderer, so Init must come after it. SetLocation looks up the cell for a coordinate
 * and deactivates the marker when the grid has no cell there.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.View;
using Battleship.GameLogic.Rules;

namespace Battleship.Prototyping
{
    public class PreviewCell : MonoBehaviour
    {

        private Coord m_Coord;

        private TestGridView m_ParentGrid;
        private CellView m_ParentCell;

        /// <summary>
        /// The property ID is looked up once and shared by all instances.
        /// </summary>
        private static readonly int materialMainTexture = Shader.PropertyToID("_MainTex");
        public Texture[] m_PreviewTextures;
        private MeshRenderer m_Renderer;

        private void Awake()
        {
            m_Renderer = GetComponent<MeshRenderer>();
        }

        public void Init(TestGridView parentGrid, Coord coord, EPreviewTypes previewType)
        {
            m_ParentGrid = parentGrid;
            SetLocation(coord);
            // m_PreviewTextures must be ordered by EPreviewTypes value. Accessing .material gives
            // this renderer its own material instance.
            m_Renderer.material.SetTexture(materialMainTexture, m_PreviewTextures[(int)previewType]);
        }

        public void SetLocation(Coord coord)
        {
            m_Coord = coord;
            m_ParentCell = m_ParentGrid.GetCellByLocation(m_Coord);

            // No cell at this coordinate, for example off the board, so the marker is hidden
            // rather than moved.
            if(m_ParentCell == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                transform.position = m_ParentCell.transform.position + new Vector3(0, 0.1f, 0);
            }
        }
    }
}
