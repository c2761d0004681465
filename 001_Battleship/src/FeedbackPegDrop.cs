/*
 * Drops a peg onto a grid cell. It plays the peg sound and makes the attachment's image fully
 * opaque. It then scales the attachment from zero up to 1.5, down to 0.8 and back to 1 in three
 * chained LeanTween steps, and finishes after the last one. OnEnd refreshes the cell's colour
 * through the cell view. The attachment needs a RectTransform and an Image component.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.View;
using UnityEngine;
using UnityEngine.UI;

public class FeedbackPegDrop : Battleship.Feedback.IFeedback
{
    private bool m_Finished;
    private UIGridCellAttachment m_CellAttachment;
    private UICellView m_CellView;


    public FeedbackPegDrop(Battleship.View.UICellView cellView, Color newCellColour, UIGridCellAttachment att)
    {
        m_CellView = cellView;
        m_CellAttachment = att;
    }

    public bool IsFinished()
    {
        return m_Finished;
    }

    public void OnEnd()
    {
        m_CellView.UpdateCellColour();
    }

    public void OnStart()
    {
        Battleship.Audio.AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundPegPlacement, true);

        m_Finished = false;
        _CellBounceAnim();
    }

    private void _CellBounceAnim()
    {
        RectTransform attachTransform = m_CellAttachment.GetComponent<RectTransform>();
        Image attachImage = attachTransform.GetComponent<Image>();

        Color attachImageColor = attachImage.color;
        // Only the alpha changes and the image's own RGB is kept, so the peg is visible for the
        // bounce even if its image was transparent.
        attachImageColor.a = 1.0f;
        attachImage.color = attachImageColor;

        // z stays 1 while x and y start at zero, so the peg grows out of a point.
        attachTransform.localScale = new Vector3(0,0,1);

        // The three steps take 0.1 + 0.1 + 0.05 = 0.25 s in total.
        LeanTween.scale(attachTransform, Vector3.one * 1.5f, 0.1f).setOnComplete(_CellBounceBackAnim);
    }

    private void _CellBounceBackAnim()
    {
        RectTransform attachTransform = m_CellAttachment.GetComponent<RectTransform>();
       LeanTween.scale(attachTransform, Vector3.one * 0.8f, 0.10f).setOnComplete(_CellBounceBackUpAnim);
    }

    private void _CellBounceBackUpAnim()
    {
        RectTransform attachTransform = m_CellAttachment.GetComponent<RectTransform>();
        LeanTween.scale(attachTransform, Vector3.one, 0.05f).setOnComplete(_AnimComplete);
    }
    private void _CellAnim()
    {
        RectTransform attachTransform = m_CellAttachment.GetComponent<RectTransform>();
        attachTransform.anchoredPosition +=  new Vector2(0, attachTransform.rect.height/2);
    }

    private void _AnimComplete()
    {
        m_Finished = true;
    }

    public void OnUpdate()
    {
        
    }
}
