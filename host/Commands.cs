// The player's input as typed lines (README lists them). The host and the tests read commands through this.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Battleship.UI.MenuSystem;
using Battleship.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class Commands
    {
        TextWriter m_Out;

        public Commands(TextWriter output)
        {
            m_Out = output;
        }

        /// Runs one typed line; false once the player quits.
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "wait": EngineHost.RunSeconds(_Float(words[1])); break;
                    case "press": Press(words[1], words.Skip(2).ToArray()); break;
                    case "tap": Tap(words[1]); break;
                    case "type": Type(string.Join(" ", words.Skip(1))); break;
                    case "slide": Slide(words[1], _Float(words[2])); break;
                    case "cell": Cell(words[1], int.Parse(words[2]), int.Parse(words[3])); break;
                    case "drag": Drag(words[1], int.Parse(words[2]), int.Parse(words[3]), int.Parse(words[4]), int.Parse(words[5])); break;
                    case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
                    case "net": EngineHost.InternetReachable = words[1] == "on"; break;
                    case "screen": m_Out.Write(Screen()); break;
                    default: m_Out.WriteLine("? unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                m_Out.WriteLine("? " + line + ": " + e.Message);
            }
            return true;
        }

        /// The tap on a button that the scene wired to a public handler of the active menu or popup.
        public void Press(string handler, params string[] args)
        {
            foreach (var behaviour in _Active<MonoBehaviour>().Reverse())
            {
                foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == handler))
                {
                    object[] values = _Arguments(method.GetParameters(), args);
                    if (values == null)
                        continue;
                    if (!_Offered(behaviour, handler))
                    {
                        m_Out.WriteLine("? " + handler + ": its button is hidden or disabled");
                        return;
                    }
                    if (!_Choosable(behaviour, handler, values))
                    {
                        m_Out.WriteLine("? " + handler + " " + string.Join(" ", args) + ": the action bar does not offer it now");
                        return;
                    }
                    try
                    {
                        method.Invoke(behaviour, values);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                    EngineHost.Frame();
                    return;
                }
            }
            m_Out.WriteLine("? no active " + handler);
        }

        /// A click on the active button or toggle of that object name (or PARENT/NAME).
        public void Tap(string name)
        {
            Selectable target = _Active<Selectable>().LastOrDefault(s => _Named(s.transform, name) && s.interactable);
            if (target is Button button)
            {
                try
                {
                    button.onClick.Invoke();
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
            else if (target != null)
                target.OnPointerUp(new PointerEventData(null));
            else
                m_Out.WriteLine("? no active button " + name);
            EngineHost.Frame();
        }

        /// The active slider of that object name moved to value.
        public void Slide(string name, float value)
        {
            Slider slider = _Active<Slider>().LastOrDefault(s => _Named(s.transform, name) && s.interactable);
            if (slider == null)
                m_Out.WriteLine("? no active slider " + name);
            else
                slider.value = value;
            EngineHost.Frame();
        }

        /// Text typed on the open on-screen keyboard, which then closes.
        public void Type(string text)
        {
            EngineHost.TypeOnKeyboard(text);
            EngineHost.Frame();
        }

        /// A tap on a cell of the named grid view, through the mouse, so the game's own hit test finds it.
        public void Cell(string grid, int row, int col)
        {
            Vector3 at = _CellPosition(grid, row, col);
            EngineHost.SetMousePosition(at);
            _Click(at, at);
        }

        /// A press on one cell, moved to another and released there.
        public void Drag(string grid, int fromRow, int fromCol, int toRow, int toCol)
        {
            _Click(_CellPosition(grid, fromRow, fromCol), _CellPosition(grid, toRow, toCol));
        }

        /// A key pressed and released (Escape is Android's back key).
        public void Key(KeyCode key)
        {
            EngineHost.SetKey(key, true);
            EngineHost.Frame();
            EngineHost.SetKey(key, false);
            EngineHost.Frame();
        }

        /// The open menus, the visible texts and the active buttons.
        public string Screen()
        {
            var text = new StringWriter();
            text.WriteLine("menus: " + string.Join(", ", _Active<MonoBehaviour>().Where(m => m is Menu || m is FENLEREN.GDPR.Popup).Select(m => m.GetType().Name)));
            foreach (var label in _Active<TMPro.TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text)))
                text.WriteLine("  " + label.gameObject.name + ": " + label.text);
            foreach (var label in _Active<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
                text.WriteLine("  " + label.gameObject.name + ": " + label.text);
            text.WriteLine("buttons: " + string.Join(", ", _Active<Selectable>().Where(s => s.interactable).Select(s => s.gameObject.name).Distinct()));
            return text.ToString();
        }

        void _Click(Vector3 from, Vector3 to)
        {
            EngineHost.SetMousePosition(from);
            EngineHost.SetMouseButton(0, true);
            EngineHost.Frame();
            for (int i = 1; i <= 10; i++)
            {
                EngineHost.SetMousePosition(Vector3.Lerp(from, to, i / 10f));
                EngineHost.Frame();
            }
            EngineHost.SetMouseButton(0, false);
            EngineHost.Frame();
        }

        Vector3 _CellPosition(string grid, int row, int col)
        {
            UIGridView view = _Active<UIGridView>().LastOrDefault(g => g.gameObject.name == grid);
            if (view == null)
                throw new ArgumentException("no active grid " + grid);
            RectTransform cell = view.GetCellView(row, col).rectTransform;
            return cell.TransformPoint(cell.rect.center);
        }

        /// NAME, or PARENT/NAME where several objects share a name.
        static bool _Named(Transform transform, string name)
        {
            int slash = name.LastIndexOf('/');
            if (slash < 0)
                return transform.name == name;
            return transform.name == name.Substring(slash + 1) && transform.parent != null && _Named(transform.parent, name.Substring(0, slash));
        }

        /// False where the scene wired buttons to this handler of behaviour and none of them is shown and enabled.
        static bool _Offered(MonoBehaviour behaviour, string handler)
        {
            List<Button> wired = EngineHost.AllObjects().SelectMany(o => o.GetComponents<Button>()).Where(b => Enumerable.Range(0, b.onClick.GetPersistentEventCount())
                .Any(i => b.onClick.GetPersistentTarget(i) == behaviour && b.onClick.GetPersistentMethodName(i) == handler)).ToList();
            return wired.Count == 0 || wired.Any(b => b.gameObject.activeInHierarchy && b.enabled && b.interactable);
        }

        /// False where the action bar's own check of an action (the one that enables and disables its buttons) says it can't be
        /// chosen now.
        static bool _Choosable(MonoBehaviour behaviour, string handler, object[] values)
        {
            if (!(behaviour is UIPlayerInterface) || handler != "OnActionPressed")
                return true;
            var check = (UIPlayerInterface.IsActionAvailableDelegate)typeof(UIPlayerInterface)
                .GetField("m_IsActionAvailable", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(behaviour);
            return check != null && Enum.TryParse((string)values[0], out EInterfaceAction action)
                && check(action) == Battleship.GameLogic.Rules.EStateTransitionErrorCode.None;
        }

        static IEnumerable<T> _Active<T>() where T : Component
        {
            return EngineHost.AllObjects().Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<T>()).Where(c => !(c is Behaviour b) || b.enabled);
        }

        /// The typed words as the handler's arguments, its defaults for the rest; null where they don't fit.
        static object[] _Arguments(ParameterInfo[] parameters, string[] args)
        {
            if (args.Length > parameters.Length || parameters.Skip(args.Length).Any(p => !p.IsOptional))
                return null;
            try
            {
                return parameters.Select((p, i) => i < args.Length ? _Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is ArgumentException)
            {
                return null;
            }
        }

        static object _Convert(string value, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, value, true);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static float _Float(string value)
        {
            return float.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
