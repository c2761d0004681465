/*
 * Writes a string to a file under the app's persistent data folder through BinaryFormatter, and
 * separately encrypts or decrypts strings to Base64 with Rijndael. Encryption gives the same
 * output for the same input, which PlayerPrefsSerializer depends on to rebuild an encrypted pref
 * key and find the stored entry.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

namespace FENLEREN.Utils
{
	public class SecureStorage
	{
		const int kVersionNumber = 1;

		public static void Save(string filename, string jsonData)
		{
			string fullPath = GetFullPath(filename);

			BinaryFormatter bf = new BinaryFormatter();
			// File.Create truncates any existing file with this name, so each save replaces the
			// previous one.
			FileStream file = File.Create(fullPath);
			bf.Serialize(file, jsonData);
			file.Close();
		}

		public static string Load(string filename)
		{
			string fullPath = GetFullPath(filename);

			if(File.Exists(fullPath))
			{
				BinaryFormatter bf = new BinaryFormatter();
				FileStream file = File.Open(fullPath, FileMode.Open);
				string save = (string)bf.Deserialize(file);
				file.Close();

				return save;
			}

			// A missing file yields an empty string rather than null, so callers can check with
			// string.IsNullOrEmpty.
			return string.Empty;
		}

		static string GetFullPath(string filename)
		{
			return Application.persistentDataPath + "/" + filename;
		}




		public static string Encrypt(string toEncrypt)
		{
			string keyStr = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE";
			
			byte[] keyArray = Encoding.UTF8.GetBytes(keyStr);
			byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);

			RijndaelManaged rDel = new RijndaelManaged();
			rDel.Key = keyArray;
			rDel.Mode = CipherMode.ECB;
			rDel.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = rDel.CreateEncryptor();
			// PKCS7 always adds padding, so even an empty input produces one full block of
			// ciphertext before Base64 encoding.
			byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
			return Convert.ToBase64String(resultArray, 0, resultArray.Length);
		}
		
		public static string Decrypt(string toDecrypt)
		{
			string keyStr = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE";
			
			byte[] keyArray = Encoding.UTF8.GetBytes(keyStr);
			// Input must be Base64 text produced by Encrypt, and the result is the UTF-8 text that
			// was encrypted.
			byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);
			RijndaelManaged rDel = new RijndaelManaged();
			rDel.Key = keyArray;
			rDel.Mode = CipherMode.ECB;
			rDel.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = rDel.CreateDecryptor();
			byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
			return Encoding.UTF8.GetString(resultArray);
		}
	}
}
