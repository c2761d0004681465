/*
 * Keeps a static registry that maps each action's TYPE_ID string to delegates bound to that type's
 * static CreateInstance, DeserialiseJson and SerialiseJson methods. RegisterType must be called
 * for a GameAction subclass before Serialise or Deserialise can handle it; unknown ids are logged
 * and yield null. Deserialise reads the JSON once as a plain GameAction to learn its type field,
 * then hands the same text to the matching subclass deserialiser so subclass fields are filled.
 * The array overload of Serialise wraps the actions' JSON in one object holding a chain array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using FENLEREN.Debugging;

namespace Battleship.Data.Action
{
	public static class ActionFactory
	{
		private struct ActionEntry
		{
			public String tid;
			public DeserialiseDelegate deserialiseJson;
			public SerialiseDelegate serialiseJson;
			public CreateInstanceDelegate createInstance;
		}

		private static Dictionary<String, ActionEntry> s_Actions = new Dictionary<string, ActionEntry>();
		private static Dictionary<Type, String> s_TypeToActionType = new Dictionary<Type, string>();

		/// <summary>
		/// Each registered static method must match these signatures exactly, taking a string and
		/// an object array where shown, or Delegate.CreateDelegate throws an ArgumentException.
		/// </summary>
		private delegate GameAction CreateInstanceDelegate(String pid, params System.Object[] args);
		private delegate GameAction DeserialiseDelegate(String json);
		private delegate String SerialiseDelegate(GameAction action);

		public static void RegisterType(Type type)
		{
			if (type.IsSubclassOf(typeof(GameAction)) == false)
			{
				throw new Exception(string.Format("Unable to Register ActionType: Type '{0}' is not a Subclass of GameAction", type.ToString()));
			}

			// FlattenHierarchy lets these lookups also find public static members declared on a
			// base class, not only on the type itself.
			FieldInfo f = type.GetField("TYPE_ID", BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Static);
			if (f == null)
			{
				throw new Exception(string.Format("Unable to Register ActionType: Type '{0}' does not have a public static string TYPE_ID", type.ToString()));
			}

			String tid = (String)f.GetValue(null);

			MethodInfo m = type.GetMethod("CreateInstance", BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Static);
			if(m == null)
			{
				throw new Exception(string.Format("Unable to Register ActionType: Type '{0}' does not implement public static CreateInstance", type.ToString()));
			}

			MethodInfo m2 = type.GetMethod("DeserialiseJson", BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Static);
			if(m2 == null)
			{
				throw new Exception(string.Format("Unable to Register ActionType: Type '{0}' does not implement public static DeserialiseJson", type.ToString()));
			}

			MethodInfo m3 = type.GetMethod("SerialiseJson", BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Static);
			if(m3 == null)
			{
				throw new Exception(string.Format("Unable to Register ActionType: Type '{0}' does not implement public static SerialiseJson", type.ToString()));
			}

			// All lookups have passed before this check, so a failed registration adds nothing to
			// either dictionary; registering the same type twice also fails here.
			if (s_Actions.ContainsKey(tid))
			{
				throw new Exception(string.Format("Unable to Register ActionType: Another type with TYPE_ID '{0}' is already registered", type.ToString()));
			}

			ActionEntry action = new ActionEntry();
			action.tid = tid;
			action.createInstance = (CreateInstanceDelegate)Delegate.CreateDelegate(typeof(CreateInstanceDelegate), m);
			action.serialiseJson = (SerialiseDelegate)Delegate.CreateDelegate(typeof(SerialiseDelegate), m3);
			action.deserialiseJson = (DeserialiseDelegate)Delegate.CreateDelegate(typeof(DeserialiseDelegate), m2);

			s_Actions.Add(tid, action);
			s_TypeToActionType.Add(type, tid);
		}

		public static String Serialise(GameAction action)
		{
			String tid = action.type;

			if (s_Actions.ContainsKey(tid) == false)
			{
				M.LogErrorF("ActionFactory", "Unknown Action with type '{0}'", tid);
				return null;
			}

			ActionEntry entry = s_Actions[tid];
			return entry.serialiseJson(action);
		}

		/// <summary>
		/// For two actions A and B this builds {"chain":[jsonA,jsonB]}; an empty array gives
		/// {"chain":[]}.
		/// </summary>
		public static String Serialise(GameAction[] chain)
		{
			System.Text.StringBuilder csv = new System.Text.StringBuilder();
			for (int i = 0; i < chain.Length; i++)
			{
				csv.Append(Serialise(chain[i]));

				if (i + 1 < chain.Length)
				{
					csv.Append(',');
				}
			}

			System.Text.StringBuilder json = new System.Text.StringBuilder();
			// Doubled braces are literal braces in a format string.
			json.AppendFormat("{{\"chain\":[{0}]}}", csv.ToString());

			return json.ToString();
		}

		public static GameAction Deserialise(String json)
		{
			GameAction d;
			try
			{
				// Parsed as the base type only to read the type id; JSON that fails to parse is
				// logged and returns null.
				d = JsonUtility.FromJson<GameAction>(json);
			}
			catch (Exception )
			{
				M.LogErrorF("ActionFactory", "Unable to parse JSON as a GameAction");
				return null;
			}

			if (s_Actions.ContainsKey(d.type) == false)
			{
				M.LogErrorF("ActionFactory", "Unknown Action with type '{0}'", d.type);
				return null;
			}

			ActionEntry entry = s_Actions[d.type];
			return entry.deserialiseJson(json);
		}
    }
}
