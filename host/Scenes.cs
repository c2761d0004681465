// The game's two scenes, as the engine player loaded them, and the scene values that blank placeholders
// cannot give (by class and field). The host and the tests start the game through Start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Battleship;
using Battleship.GameSparks;
using Battleship.UI;
using Battleship.UI.MenuSystem;
using Battleship.UI.VFX;
using FENLEREN.Core;
using FENLEREN.GDPR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Host
{
    public static class Scenes
    {
        /// Scene values: what the scenes and prefabs gave each class, set when a component is added.
        static readonly List<(Type type, Action<Component> set)> s_SceneValues = new List<(Type, Action<Component>)>
        {
            (typeof(SplashScreen), c =>
            {
                _Set(c, "m_Splashes", _Array(_Field(c.GetType(), "m_Splashes").FieldType, 1, (e, i) => _Set(e, "name", "Splash")));
                _Set(c, "m_SplashIdleTime", 0.5f);
                _Set(c, "m_SplashTransitionTime", 0.25f);
            }),
            (typeof(Keypad), c => _Set(c, "m_KeysContainer", _Children(_Child<GridLayoutGroup>(c, "KeysContainer"), typeof(Button),
                "Key1", "Key2", "Key3", "Key4", "Key5", "Key6", "Key7", "Key8", "Key9", "KeyNone", "Key0", "KeyDelete"))),
            (typeof(ParentNeededPopup), c =>
            {
                var options = _Child<RectTransform>(c, "OptionButtonsContainer");
                _Set(c, "m_OptionButtonsContainer", options);
                _Set(c, "m_CorrectOptionLabel", _Child<TextMeshProUGUI>(_Child<Button>(options, "Answer1"), "Label"));
                _Set(c, "m_IncorrectOptionLabel", _Child<TextMeshProUGUI>(_Child<Button>(options, "Answer2"), "Label"));
            }),
            (typeof(GDPRPopupController), c => _Set(c, "ParentalConsentPopup", Resources.Load<ParentalConsentPopup>("ParentalConsentPopup"))),
            (typeof(MenuManager), c =>
            {
                _Set(c, "EnjoyingAppPopup", Resources.Load<EnjoyingAppPopup>("EnjoyingAppPopup"));
                _Set(c, "RateAppPopup", Resources.Load<RateAppPopup>("RateAppPopup"));
                _Set(c, "FeedbackPopup", Resources.Load<FeedbackPopup>("FeedbackPopup"));
            }),
            (typeof(PlayerBadge), c => _Set(c, "m_Stars", new[] { 1, 2, 3, 4, 5 }.Select(i => _Child<Image>(c, "Star" + i)).ToArray())),
            (typeof(GDPRController), c => _Set(c, "m_Credentials", _Array(_Field(c.GetType(), "m_Credentials").FieldType, 2, (e, i) => _Set(e, "name", i == 0 ? "device" : "gdpr")))),
            (typeof(MenuManager), c => _Set(c, "m_TransitionDuration", 0.25f)),
            (typeof(ConnectionManager), c => _Set(c, "m_CheckInterval", 5f)),
            (typeof(ObjectPoolManager), c => _Set(c, "m_Pairs", _Array(typeof(ObjectPoolPair[]), 3, (e, i) =>
            {
                string id = new[] { "hit", "miss", "mine" }[i];
                _Set(e, "id", id);
                _Set(e, "prefab", Resources.Load<GameObject>("Pool/" + id));
            }))),
        };

        static GameSparksService s_GameSparksService;

        /// Registers both scenes, points the save folder at saveFolder and loads scene 0.
        public static void Start(string saveFolder)
        {
            EngineHost.Reset();
            EngineHost.PersistentDataPath = saveFolder;
            EngineHost.BeforeAwake = _SetSceneValues;
            EngineHost.RegisterScene(0, "Splash", () =>
            {
                _Object<GDPRPopupController>();
                _Object<SplashScreen>();
            });
            EngineHost.RegisterScene(1, "Main", () =>
            {
                _Object<GDPRController>();
                _Object<EventManager>();
                s_GameSparksService = _Object<GameSparksService>();
                s_GameSparksService.gameObject.AddComponent<GameSparksUnity>();
                _Object<AppController>();
                _Object<GameController>();
                _Object<ObjectPoolManager>();
                _Object<ConnectionManager>();
                _Object<Battleship.Audio.AudioSystem>();
                _Object<Battleship.FTUE.FTUEController>();
                Camera camera = _Object<Camera>();
                camera.gameObject.tag = "MainCamera";
                _Object<EventSystem>();
                _Object<MenuManager>();
            });
            EngineHost.LoadScene(0);
            EngineHost.Frame();
        }

        static T _Object<T>() where T : Component
        {
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        static void _SetSceneValues(Component component)
        {
            if (component is AppController)
                _Set(component, "m_GSService", s_GameSparksService);
            foreach (var (type, set) in s_SceneValues)
            {
                if (type.IsInstanceOfType(component))
                    set(component);
            }
        }

        /// Named children of owner, each carrying a component of that type; returns owner.
        static T _Children<T>(T owner, Type component, params string[] names) where T : Component
        {
            foreach (string name in names)
                _Child(owner, name, component);
            return owner;
        }

        static T _Child<T>(Component owner, string name) where T : Component
        {
            return (T)_Child(owner, name, typeof(T));
        }

        static Component _Child(Component owner, string name, Type component)
        {
            var child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            return child.GetComponent(component) ?? child.AddComponent(component);
        }

        static Array _Array(Type arrayType, int length, Action<object[], int> fill)
        {
            Type element = arrayType.GetElementType();
            Array array = Array.CreateInstance(element, length);
            for (int i = 0; i < length; i++)
            {
                object[] box = { Activator.CreateInstance(element) };
                fill(box, i);
                array.SetValue(box[0], i);
            }
            return array;
        }

        static void _Set(object[] box, string field, object value)
        {
            object target = box[0];
            _Field(target.GetType(), field).SetValue(target, value);
            box[0] = target;
        }

        static void _Set(object target, string field, object value)
        {
            _Field(target.GetType(), field).SetValue(target, value);
        }

        static FieldInfo _Field(Type type, string field)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (info != null)
                    return info;
            }
            throw new MissingFieldException(field);
        }
    }
}
