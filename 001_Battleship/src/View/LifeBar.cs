/*
 * Builds a health bar of Image segments, one per life point, arranged along an arc inside the
 * parent frame, and recolors them as life changes. Init takes the radius from the parent
 * RectTransform and the segment size from the prefab, then creates and positions the segments.
 * UpdateLife, GetLastSegments and SetMaxLife all work on the m_Segments array that Init fills, so
 * Init must run first. Segments are spaced SEGMENT_ANGLE degrees apart, centered on 270 degrees
 * (straight down), and each is rotated to face the container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.View {
    public class LifeBar :MonoBehaviour
    {
        
        [SerializeField] private Image m_SegmentPrefab;
        [SerializeField] private Transform m_SegmentContainer;

        public Color ActiveColor;
        public Color InactiveColor;

        /// <summary>
        /// Angle in degrees between the centers of neighboring segments.
        /// </summary>
        private const float SEGMENT_ANGLE = 10;
        /// <summary>
        /// Half of SEGMENT_ANGLE, added to the origin so that the outer edges of the bar, not the
        /// segment centers, sit symmetrically about 270 degrees.
        /// </summary>
        private const float SIDES = 5f;
        private int m_MaxLife;
        private int m_CurrentLife;

        private Image[] m_Segments;
        private float m_FrameRadius;
        private float m_SegmentHeight;
        private float m_ShadowCompensation;
        private float m_SegmentScale;

        private bool m_IsOpponent;
    
        public void Init(int maxLife, bool activeFrame = false, bool isOpponent = false)
        {
            m_Segments = new Image[maxLife];
        
            m_MaxLife = m_CurrentLife = maxLife;

            m_IsOpponent = isOpponent;
        
            // The inset and the scale depend on whether this is the opponent's bar and whether the
            // frame is active. The shadow compensation pulls segments inward from the frame edge
            // on top of the height-based inset.
            if (!isOpponent)
            {
                m_ShadowCompensation = activeFrame ? (.0f) : (19f);
                m_SegmentScale = activeFrame ? 1 : 0.85f;
            }
            else{
                m_ShadowCompensation = activeFrame ? (3f) : (19f);
                m_SegmentScale = activeFrame ? 0.78f : 0.73f;
            }
        
            // The parent must be a RectTransform. Half of its smaller side becomes the arc radius,
            // so a 300x200 parent gives 100.
            Vector2 parentSize = (transform.parent as RectTransform).sizeDelta;

            m_FrameRadius = (parentSize.y < parentSize.x) 
                ? (parentSize.y / 2f) 
                : (parentSize.x / 2);

            m_SegmentHeight = ((m_SegmentPrefab.transform as RectTransform).sizeDelta.y) * m_SegmentScale;

            _CreateSegments();
        }

        public void UpdateLife(int life)
        {
            // Segments with an index below life get ActiveColor. For example, life 3 of 5 makes
            // indices 0-2 active and 3-4 inactive. A life of 0 or less makes every segment
            // inactive.
            for (int i = 0, iLen = m_Segments.Length; i < iLen; i++)
            {
                m_Segments[i].color = i >= life ? InactiveColor : ActiveColor;
            }
        }

        /// <summary>
        /// Walks from the highest index downward and collects the segments still colored
        /// ActiveColor until num are found, returning fewer if not enough remain. Because it
        /// compares colors, the result depends on UpdateLife having recolored the segments.
        /// </summary>
        public Image[] GetLastSegments(int num)
        {
            List<Image> lastSegments = new List<Image>();
            for (int i = m_Segments.Length-1; i >= 0; i--)
            {
                if (m_Segments[i].color == ActiveColor)
                {
                    lastSegments.Add(m_Segments[i]);
                }
                if(lastSegments.Count == num)
                    break;
            }
            return lastSegments.ToArray();
        }

        public void SetMaxLife(int newMaxLife)
        {
            // An unchanged count returns early, so nothing is repositioned or recolored.
            if(newMaxLife == m_MaxLife)
                return;

            List<Image> segments = new List<Image>(m_Segments);
            int diff = newMaxLife - m_MaxLife;
            if (diff > 0)
            {
                // ADD MORE SEGMENTS

                for (int i = 0; i < diff; i++)
                {
                    // New segments are appended at the end and named from 0 within this call, so
                    // growing from 5 to 7 adds LifeSegment0 and LifeSegment1.
                    Image newSegment = Instantiate(m_SegmentPrefab, m_SegmentContainer);
                    newSegment.name = string.Format("LifeSegment{0}", i);
                    segments.Add(newSegment);
                }
            }
            else if (diff < 0)
            {
                // REMOVE SEGMENTS

                diff = Math.Abs(diff);
                for (int i = 0; i < diff; i++)
                {
                    // Segments are removed from the front of the old array, so shrinking from 7 to
                    // 5 destroys the segments at indices 0 and 1.
                    Image go = m_Segments[i];
                    Destroy(go.gameObject);
                    segments.Remove(go);
                }
            }

            m_Segments = segments.ToArray();
            m_MaxLife = newMaxLife;

            // Every segment is repositioned against the new m_MaxLife, and _PositionSegment also
            // resets each one to ActiveColor. Damaged segments therefore look active until
            // UpdateLife runs again.
            for (int i = 0, iLen = m_Segments.Length; i < iLen; i++)
            {
                _PositionSegment(i, m_Segments[i]);
            }
        }

        private void _CreateSegments()
        {
            for (int i = 0; i < m_MaxLife; i++)
            {
                Image segment = Instantiate<Image>(m_SegmentPrefab, m_SegmentContainer);
                _PositionSegment(i, segment);
                segment.name = string.Format("LifeSegment{0}", i);
                m_Segments[i] = segment;
            }
        }
        
        private void _PositionSegment(int index, Image segment)
        {
            // Worked example: a maxLife of 10 gives a total of 100 degrees and an origin of
            // 180+40+5 = 225, so the segments sit at 225, 235 … 315 degrees.
            float totalBarSize = SEGMENT_ANGLE * m_MaxLife;
            float origin = 180f + ((180f - totalBarSize) / 2f) + SIDES;
            float cycle = origin + SEGMENT_ANGLE * index;

            Vector2 position = new Vector2(Mathf.Cos((Mathf.Deg2Rad) * cycle), Mathf.Sin((Mathf.Deg2Rad) * cycle));
            segment.rectTransform.sizeDelta = m_SegmentPrefab.rectTransform.sizeDelta * m_SegmentScale;
            // The distance from the center is the frame radius minus three quarters of the scaled
            // segment height, minus the shadow compensation.
            segment.rectTransform.localPosition = position * (m_FrameRadius - (m_SegmentHeight * 0.75f) - (m_ShadowCompensation));
            segment.color = ActiveColor;

            // Points each segment's up axis from the segment toward the container's world
            // position.
            segment.transform.up = m_SegmentContainer.position - segment.rectTransform.position;
        }
    }

}
