// Stands in for TMPro.FontStyles: style flags of a TextMesh Pro label.
using System;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }
}
