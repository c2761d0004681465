// Stands in for Unity's UnityEngine.TouchScreenKeyboard: opens visible; the host types on it with EngineHost.TypeOnKeyboard.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }

        internal static TouchScreenKeyboard s_Open;

        public string text { get; set; }
        public Status status { get; internal set; }
        public bool done { get { return status == Status.Done || status == Status.Canceled; } }
        public bool wasCanceled { get { return status == Status.Canceled; } }
        public bool active { get { return status == Status.Visible; } set { if (!value && status == Status.Visible) status = Status.LostFocus; } }
        public bool canSetSelection { get { return true; } }
        public RangeInt selection { get; set; }

        public static bool visible { get { return s_Open != null && s_Open.status == Status.Visible; } }

        /// <summary>
        /// The keyboard type, autocorrection, multiline, secure and alert arguments are ignored
        /// here; Unity hands them to the device keyboard.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
        {
            s_Open = new TouchScreenKeyboard { text = text, status = Status.Visible };
            return s_Open;
        }
    }
}
