/*
 * Data types for remote commands. A command names a function and carries its arguments as strings,
 * and a signature built from a reflected MethodInfo lists each parameter's name and type.
 * RemoteCommandSystem keeps a static list of methods and turns it into signatures on request. It
 * forwards commands that have both a name and a parameter array to the name-based Execute, and it
 * converts a value to a target type, enums included.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FENLEREN.Debugging;
using UnityEngine;

namespace FENLEREN.Remote
{
	[Serializable]
	public class RemoteCommand
	{
		[SerializeField] public string functionName = string.Empty;
		[SerializeField] public string[] parameters = null;
	}
	
	[Serializable]
	public class RemoteCommandSignature
	{
		[SerializeField] public string functionName;
		[SerializeField] public RemoteCommandParameter[] parameters;

		/// <summary>
		/// Copies the method name, then each parameter's name and declared type in declaration
		/// order.
		/// </summary>
		public RemoteCommandSignature(MethodInfo methodInfo)
		{
			this.functionName = methodInfo.Name;
			var paramInfos = methodInfo.GetParameters();

			var ourParams = new List<RemoteCommandParameter>();
			
			for (int i = 0; i < paramInfos.Length; i++)
			{
				ourParams.Add(new RemoteCommandParameter(paramInfos[i].Name, paramInfos[i].ParameterType));
			}

			this.parameters = ourParams.ToArray();
		}
	}

	[Serializable]
	public class RemoteCommandParameter
	{
		[SerializeField] public string fieldName;
		[SerializeField] public Type type;

		public RemoteCommandParameter(string fieldName, Type type)
		{
			this.fieldName = fieldName;
			this.type = type;
		}
	}

	public static class RemoteCommandSystem
	{
		private static List<MethodInfo> s_Commands = new List<MethodInfo>(); 

		public static void Init()
		{

		}

		public static void Execute(RemoteCommand command)
		{
			// A command with an empty name or null parameters is dropped without any message; an
			// empty array is still forwarded.
			if (!string.IsNullOrEmpty(command.functionName) && command.parameters != null)
			{
				Execute(command.functionName, command.parameters);
			}
		}

		/// <summary>
		/// Builds new signature objects from s_Commands on every call.
		/// </summary>
		public static List<RemoteCommandSignature> GetCommandSignatures()
		{
			var result = new List<RemoteCommandSignature>();

			for (int i= 0; i < s_Commands.Count; i++)
			{
				RemoteCommandSignature cs = new RemoteCommandSignature(s_Commands[i]);
				result.Add(cs);
			}
			
			return result;
		}

		public static void Execute(string functionName, params string[] parameters)
		{
		}

		/// <summary>
		/// Detects an enum through its base type and parses the string form of obj as a member name
		/// or a number. The parsed value is cast to int, which needs the enum's underlying type to
		/// be int. For example, with Red = 2, both "Red" and "2" give Red. Other types go through
		/// Convert.ChangeType.
		/// </summary>
		public static object ConvertObjectToType(object obj, Type type)
		{
			if (type.BaseType == typeof(Enum))
			{
				int i = (int)Enum.Parse(type, obj.ToString());
				return Enum.ToObject(type, i);
			}

			return Convert.ChangeType(obj, type);
		}
	}
}
