using System;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

/*
 * FIRST START:
 * 
 * FENLEREN.Utils.PlayerPrefsSerializer sets
 * the save version to newest. Because
 * when nothing to load, it sets values
 * in the newest version. And if
 * m_previousVersion = 1;
 * m_newestSaveVersion = 1;
 * 
 * When nothing is found, it will set it in new save format.
*/

namespace FENLEREN.Utils
{
	public class PlayerPrefsSerializer
	{
		public static BinaryFormatter bf = new BinaryFormatter();

		static int m_previousVersion = 1;
		static int m_newestSaveVersion = 1;

		public static void Save(string prefKey, object serializableObject)
		{
			if(serializableObject != null)
			{
				string strKey, strValue;
				// The stored entry uses the encrypted prefKey as its key, never prefKey itself.
				Serialize(serializableObject, prefKey, out strKey, out strValue);

				PlayerPrefs.SetString(strKey, strValue);
			}
		}

		public static void Serialize(object serializableObject, string prefKey, out string keyStr, out string valueStr)
		{
			keyStr = string.Empty;
			valueStr = string.Empty;

			if(serializableObject != null)
			{
				MemoryStream ms = new MemoryStream();
				bf.Serialize(ms, serializableObject);

				string savevalue = Convert.ToBase64String(ms.ToArray());

				// get base64 string from bin array. encrypt it too
				valueStr = SecureStorage.Encrypt(savevalue);
				keyStr = SecureStorage.Encrypt(prefKey);
			}
		}

		public static T Deserialize<T>(string serializedData)
		{
			// have to decrypt and convert it to bin array first
			MemoryStream ms = new MemoryStream(Convert.FromBase64String(SecureStorage.Decrypt(serializedData)));
			T loadedObject = (T)bf.Deserialize(ms);

			return loadedObject;
		}

		/// <summary>
		/// Old saves are only looked for while the previous version is below the newest. With both
		/// at 1, only encrypted keys are read.
		/// </summary>
		public static T Load<T>(string prefKey)
		{
			// we want to bring forward saves, but not do it
			// if we're not set to look for the newest save yet
			if(m_previousVersion < m_newestSaveVersion)
			{
				string key = SecureStorage.Encrypt(prefKey);
				// if save is under new format, TEXT KEY,
				if(PlayerPrefs.HasKey(key))
					return LoadNewestSave<T>(prefKey);
				// else, if save under old format, BASE64 KEY
				else
					return LoadOldSave<T>(prefKey);
					
			}
			else
				return LoadNewestSave<T>(prefKey);
		}

		/// <summary>
		/// Old-format entries use the plain key and an unencrypted Base64 value. They are converted
		/// here, so each key migrates only once.
		/// </summary>
		static T LoadOldSave<T>(string prefKey)
		{
			if(!PlayerPrefs.HasKey(prefKey))
				return default(T);

			string oldValue = PlayerPrefs.GetString(prefKey);
			MemoryStream ms = new MemoryStream(Convert.FromBase64String(oldValue));
			T loadedObject = (T)bf.Deserialize(ms);

			// move the save over to the new format
			Save(prefKey, loadedObject);
			PlayerPrefs.DeleteKey(prefKey);

			return loadedObject;
		}

		static T LoadNewestSave<T>(string prefKey)
		{
			string key = SecureStorage.Encrypt(prefKey);
			if(!PlayerPrefs.HasKey(key))
				return default(T);

			string savedValue = PlayerPrefs.GetString(key);
			return Deserialize<T>(savedValue);
		}

		/// <summary>
		/// Call this before the first Load. Until then, both versions are 1 and no old saves are
		/// migrated.
		/// </summary>
		public static void SetSaveVersions(int currentVersion, int newestVersion)
		{
			m_previousVersion = currentVersion;
			m_newestSaveVersion = newestVersion;
		}
	}
}
