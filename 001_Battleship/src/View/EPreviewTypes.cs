namespace Battleship.View
{
    /// <summary>
    /// The kind of a prototype shot preview; its value indexes PreviewCell.m_PreviewTextures.
    /// </summary>
    public enum EPreviewTypes
    {
    }
}
