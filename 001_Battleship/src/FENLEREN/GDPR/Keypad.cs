/*
 * Drives an on-screen numeric keypad that builds a code of at most three digits. Awake shows the
 * placeholder, then wires each child button of the keys container by its position and sizes the
 * grid cells. Each press goes through _OnKeyPressed. A digit hides the placeholder and appends to
 * the text, while delete clears the whole entry and brings the placeholder back. Every press,
 * delete included, is raised to listeners through OnKeyPressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace FENLEREN.GDPR
{
    public class Keypad : MonoBehaviour
    {
        /// <summary>
        /// Raised after every key press with the key's string: "0" to "9" for digits and "-1" for
        /// delete.
        /// </summary>
        public Action<string> OnKeyPressed;

        /// <summary>
        /// Reads the displayed text field, which is empty right after a delete or after Awake.
        /// </summary>
        public string InputValue { get => m_InputFieldText.text; }

        [SerializeField]
        private bool TriggerRedraw = false;
        [SerializeField]
        private TextMeshProUGUI m_InputFieldPlaceholder;
        [SerializeField]
        private TextMeshProUGUI m_InputFieldText;
        [SerializeField]
        private GridLayoutGroup m_KeysContainer;

        /// <summary>
        /// Set by _SetupButtons to the last child, and _OnKeyPressed reads it on every press, so
        /// keys only work when a keys container is assigned.
        /// </summary>
        private Button m_DeleteKey;

        private void Awake()
        {
            // Starts in the cleared state: placeholder visible, text hidden and empty.
            _SetInputState(true);
            if (m_KeysContainer != null)
            {
                _SetupButtons();
                _CalculateLayout();
            }
        }

        /// <summary>
        /// Maps children by index; with 12 children, indices 0 to 8 become "1" to "9", index 9 is
        /// skipped, index 10 becomes "0" and index 11 becomes delete.
        /// </summary>
        private void _SetupButtons()
        {
            var numberOfButtons = m_KeysContainer.transform.childCount;
            for (var i = 0; i < numberOfButtons; i++)
            {
                var numberString = string.Empty;

                if (i == numberOfButtons - 3)
                {
                    // The third-to-last child gets no listener and keeps whatever label it already
                    // has.
                    continue;
                }

                if (i == numberOfButtons - 1)
                {
                    numberString = "-1";
                }
                else
                {
                    numberString = i == numberOfButtons - 2 ? "0" : (i + 1).ToString();
                }

                var button = m_KeysContainer.transform.GetChild(i).GetComponent<Button>();

                if (i == numberOfButtons - 1)
                {
                    m_DeleteKey = button;
                    // Delete starts disabled because there is nothing to clear yet.
                    m_DeleteKey.interactable = false;
                }

                button.onClick.RemoveAllListeners();
                // numberString is declared inside the loop, so each lambda captures its own value
                // rather than the last one.
                button.onClick.AddListener(() =>
                {
                    _OnKeyPressed(numberString);
                });
                var textElement = button.GetComponentInChildren<TextMeshProUGUI>();
                if (textElement != null)
                {
                    textElement.text = numberString;
                }
            }
        }

        private void _OnKeyPressed(string s)
        {
            if (s == "-1") //Delete
            {
                _SetInputState(true);
            }
            else
            {
                _SetInputState(false);
                // Digits beyond the third are ignored, but the event below still fires for them.
                if (m_InputFieldText.text.Length < 3)
                {
                    m_InputFieldText.text += s;
                }
            }

            // Delete turns itself off after clearing and turns back on after any digit press.
            m_DeleteKey.interactable = s != "-1";

            if (OnKeyPressed != null) OnKeyPressed(s);
        }

        /// <summary>
        /// With clear true, the placeholder is shown and the text is hidden and emptied; with
        /// false, the text is shown and its content is kept.
        /// </summary>
        private void _SetInputState(bool clear)
        {
            if(m_InputFieldPlaceholder != null)
            {
                m_InputFieldPlaceholder.gameObject.SetActive(clear);
            }
            if (m_InputFieldText != null)
            {
                m_InputFieldText.gameObject.SetActive(!clear);
                if (clear)
                {
                    m_InputFieldText.text = string.Empty;
                }
            }
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
        }

        private void _CalculateLayout()
        {
            var numberOfColumns = 3;
            var numberOfRows = 4;

            var containerRectT = m_KeysContainer.transform as RectTransform;
            var containerWidth = containerRectT.rect.width;
            var containerHeight = containerRectT.rect.height;

            // Subtracts one spacing more than there are columns; for example, width 300 and
            // spacing 10 give (300 - 4 * 10) / 3 = 86.67 per cell.
            var cellWidth = (containerWidth - ((numberOfColumns - 1) + 2) * m_KeysContainer.spacing.x) / numberOfColumns;
            var cellHeight = (containerHeight - ((numberOfRows - 1) + 2) * m_KeysContainer.spacing.y) / numberOfRows;

            m_KeysContainer.cellSize = new Vector2(cellWidth, cellHeight);
        }

        /// <summary>
        /// Recomputes cell size in the editor whenever inspector values change.
        /// </summary>
        private void OnValidate()
        {
            if (m_KeysContainer != null)
            {
                _CalculateLayout();
            }
        }
    }
}
