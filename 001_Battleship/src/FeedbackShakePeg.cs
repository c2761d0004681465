/*
 * Plays the peg placement sound and a pop-in bounce on a cell attachment. LeanTween callbacks
 * chain the scales 0 → 1.5 (0.1 s) → 0.8 (0.1 s) → 1 (0.05 s), and the last callback marks the
 * step finished after about 0.25 seconds. OnEnd refreshes the cell view's colour.
 */
using Battleship.View;
using UnityEngine;
using UnityEngine.UI;
using Battleship.Audio;
using Battleship.Feedback;

public class FeedbackShakePeg : IFeedback
{

    /// <summary>
    /// Set only by the final tween callback, since OnUpdate does nothing.
    /// </summary>
    bool m_Finished = false;

    UIGridCellAttachment m_CellAttachment = null;
    UICellView m_CellView = null;

    public FeedbackShakePeg(UICellView cellView,UIGridCellAttachment att)
    {
        m_CellView = cellView;
        m_CellAttachment = att;
    }

    public bool IsFinished()
    {
        return m_Finished;
    }

    /// <summary>
    /// Runs after the bounce ends and refreshes the colour of the cell holding the peg.
    /// </summary>
    public void OnEnd()
    {
        // Just incase cell is in overlay
        m_CellView.UpdateCellColour();
    }

    public void OnStart()
    {

        AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundPegPlacement, true);

        m_Finished = false;
        _CellBounceAnim();
    }

    void _CellBounceAnim()
    {

        RectTransform attachRT = m_CellAttachment.GetComponent<RectTransform>();
        Image cellImage = attachRT.GetComponent<Image>();

        // The attachment image is made fully opaque before it grows from zero.
        Color col = cellImage.color;
        col.a = 1;
        cellImage.color = col;

        // X and Y start at zero while Z stays 1, so the pop-in scales only in the UI plane.
        attachRT.localScale = new Vector3(0, 0, 1f);
        LeanTween.scale(attachRT, Vector3.one * 1.5f, 0.1f).setOnComplete(_CellBounceBackAnim);
    }


    void _CellBounceBackAnim()
    {
        RectTransform attachRT = m_CellAttachment.GetComponent<RectTransform>();
        LeanTween.scale(attachRT, Vector3.one * 0.8f, 0.1f).setOnComplete(_CellBounceBackUpAnim);
    }

    void _CellBounceBackUpAnim()
    {
        RectTransform attachRT = m_CellAttachment.GetComponent<RectTransform>();
        LeanTween.scale(attachRT, Vector3.one, 0.05f).setOnComplete(_AnimComplete);
    }


    void _CellAnim()
    {

        RectTransform attachRT = m_CellAttachment.GetComponent<RectTransform>();
        attachRT.anchoredPosition += new Vector2(0, attachRT.rect.height/2);
    }

    void _AnimComplete()
    {
        m_Finished = true;
    }

    public void OnUpdate()
    {

    }
}
