/*
 * Loads game descriptors from Unity Resources text assets. Ship descriptors are read as plain
 * JSON. Arena and fleet descriptors are read from a signed, AES-encrypted payload whose key is the
 * SHA-256 hash of the asset's resource path plus ".json". Each loader deserializes with
 * JsonUtility and calls the descriptor's Resolve before returning it, logging and returning null
 * when parsing fails. Classic-mode variants are not stored on their own: ids containing "Classic"
 * or "_CLA" are built from one shared "Classic" arena or "CLA" fleet, then renamed and resolved
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using FENLEREN.Debugging;
using System.Text;

using Battleship.Data.Descriptor;
using Battleship.Data.Action;

namespace Battleship.Data
{
	public class DataStore
	{
		public struct ArchiveEntry
		{
			public string	path;
			public long	start;
			public long	length;
		}

		private const string DATASTORE_OUTPUT_ARCHIVE = "DataStore.dat";
		/// <summary>
		/// Every arena and fleet asset must begin with these four bytes; _DecryptionStream compares
		/// them before reading anything else.
		/// </summary>
		public static byte[] SIGNATURE = new byte[] { (byte)'B', (byte)'S', (byte)'A', (byte)'R' };//BSAR
		public static uint VERSION = 0;

		private const string SHIP_BASE_PATH = "Ships/";
		private const string FLEET_BASE_PATH = "Fleet/";
		private const string ARENA_BASE_PATH = "Arena/";

		public const int AES_IV_SIZE = 16;

		private static Dictionary<string, ArchiveEntry>	s_ArchiveEntries = null;

		/// <summary>
		/// Commander codes used as fleet descriptor ids; LoadRandomFleetDesc picks one of these
		/// seven at random.
		/// </summary>
		public static string[] ListPossibleCommanders()
		{
			return new string[] { "ENG", "IGN", "VIK", "NPL", "ITA", "RYN", "AAF" };
		}

		public static string[] ListPossibleArenas()
		{
			string[] information = new string[]{"Montevideo",
				"MaunsellForts",
				"BalticSea",
				"StraitofGibraltar",
				"FortStAngelo",
				"DoverCliffs",
                "ColossusBay"
            };
			return information;
		}

		/// <summary>
		/// Reads Ships/&lt;id&gt; from Resources as plain JSON, with no signature or decryption,
		/// unlike arenas and fleets; a missing asset or a parse exception is logged and yields
		/// null.
		/// </summary>
		public static ShipDesc LoadShipDesc(string shipDescriptorId)
		{
			string path = SHIP_BASE_PATH + shipDescriptorId;
			TextAsset jsonText = Resources.Load<TextAsset>(path);
			if (jsonText == null)
			{
				M.LogErrorF("DataStore", "ShipDesc not found: {0}", path);
				return null;
			}

			try
			{
				ShipDesc desc = JsonUtility.FromJson<ShipDesc>(jsonText.text);
				desc.Resolve();

				return desc;
			}
			catch (Exception e)
			{
				M.LogErrorF("DataStore", "Unable to parse ShipDesc: {0}", path);
			}

			return null;
		}





		public static ArenaDesc LoadArenaDesc(string arenaDescriptorId)
		{
			LoadArchive();

			// Ids with "Classic" after their first character, such as "MontevideoClassic", reuse
			// the shared "Classic" arena, which is renamed and resolved again so ArenaDesc.Resolve
			// sets assetId to "Montevideo". The id "Classic" itself matches at index 0, so it
			// falls through and loads from its own asset instead of recursing.
			var prefixIndex = arenaDescriptorId.IndexOf("Classic");
			if (prefixIndex > 0)
			{
				ArenaDesc modern = LoadArenaDesc("Classic");

				modern.id = arenaDescriptorId;
				modern.Resolve();
				return modern;
			}

			string path = ARENA_BASE_PATH + arenaDescriptorId;
			TextAsset jsonData = Resources.Load<TextAsset>(path);
			byte[] data = jsonData.bytes;
			var existingStream = new MemoryStream(data);

			// The key is derived from path + ".json", so an asset only decrypts under the exact id
			// it was stored with.
			Stream newStream = _DecryptionStream(existingStream, path + ".json");

			// ReadExactly: on .NET a CryptoStream read may return fewer bytes than asked.
			// The decrypted payload starts with a four-byte length in BitConverter byte order,
			// followed by that many bytes of UTF-8 JSON.
			byte[] compressedJsonLength = new byte[4];
			newStream.ReadExactly(compressedJsonLength, 0, compressedJsonLength.Length);
			int bufferJsonLength = BitConverter.ToInt32(compressedJsonLength, 0);
			byte[] jsonDecoded = new byte[bufferJsonLength];
			newStream.ReadExactly(jsonDecoded, 0, jsonDecoded.Length);

			// Closing the CryptoStream also closes the MemoryStream it wraps.
			newStream.Close();

			var jsonString = Encoding.UTF8.GetString(jsonDecoded);
			try
			{
				ArenaDesc desc = JsonUtility.FromJson<ArenaDesc>(jsonString);
				desc.Resolve();

				return desc;
			}
			catch (Exception e)
			{
				M.LogErrorF("DataStore", "Unable to parse ArenaDesc: {0}", path);
			}

			return null;
		}
		
		public static void LoadArchive()
		{
		}

		public static FleetDesc LoadRandomFleetDesc(EGameMode gameMode)
		{
			int index = GameController.s_Random.Next(ListPossibleCommanders().Length);

			string	commanderName = ListPossibleCommanders()[index];
			// Classic mode appends "_CLA" to the chosen commander, so "VIK" becomes "VIK_CLA",
			// which LoadFleetDesc builds from the shared classic fleet.
			if (gameMode == EGameMode.Classic)
			{
				commanderName += "_CLA";
			}
			return LoadFleetDesc(commanderName);
		}

		/// <summary>
		/// Consumes the header of an encrypted asset and returns a stream positioned at the
		/// ciphertext: four signature bytes, a four-byte length that is read but not used here,
		/// then the 16-byte AES IV. A signature mismatch closes the input and returns null.
		/// </summary>
		private static Stream _DecryptionStream(Stream file, string path)
		{
			// The Initialization Vector for the myAes encryption method.
			byte[] _myAesInitializationVectory = new byte[AES_IV_SIZE];

			byte[] bufferSignature = new byte[SIGNATURE.Length];
			file.Read(bufferSignature, 0, 4);

			for (int i = 0; i < SIGNATURE.Length; i++)
			{
				if (bufferSignature[i] != SIGNATURE[i])
				{
					file.Close();
					return null;
				}
			}

			byte[] resourcePath = Encoding.UTF8.GetBytes(path);
			var sha256 = new SHA256Managed();
			// The key is the 32-byte SHA-256 of a path string such as "Fleet/CLA.json", so
			// AesManaged gets a 256-bit key.
			byte[] key = sha256.ComputeHash(resourcePath);
			byte[] JsonLength = new byte[4];
			file.Read(JsonLength, 0, JsonLength.Length);
			file.Read(_myAesInitializationVectory, 0, AES_IV_SIZE);

			// Create a new AesManaged.    
			var aes = new AesManaged();
			// Create decryptor    
			ICryptoTransform decryptor = aes.CreateDecryptor(key, _myAesInitializationVectory);
			// Decryption happens as callers read from the returned stream; the caller owns it and
			// closes it when done.
			CryptoStream cs = new CryptoStream(file, decryptor, CryptoStreamMode.Read);

			return cs;
		}

		public static FleetDesc LoadFleetDesc(string fleetDescriptorId)
		{
			LoadArchive();

			// An id such as "VIK_CLA" loads the shared "CLA" fleet, then sets id to "VIK_CLA",
			// commanderId to "VIK", and each ship and blueprint id to the fleet id plus slot + 1,
			// so slot 0 becomes "VIK_CLA1". "CLA" itself has no underscore and is read from
			// Fleet/CLA.
			var prefixIndex = fleetDescriptorId.IndexOf("_CLA");
			if (prefixIndex >= 0)
			{
				FleetDesc classic = LoadFleetDesc("CLA");
				if (classic == null)
				{
					return null;
				}

				string commanderId = fleetDescriptorId.Substring(0, prefixIndex);
				classic.id = fleetDescriptorId;
				classic.commanderId = commanderId;

				foreach(var ship in classic.allShips)
				{
					string shipId = fleetDescriptorId + (ship.slot + 1);
					ship.id = shipId;
				}

				// This is the second Resolve on an already resolved fleet. Normalising
				// compartments that are already centred computes a zero origin, so ship shapes
				// stay put.
				classic.Resolve();
				return classic;
			}

			string path = FLEET_BASE_PATH + fleetDescriptorId;
			TextAsset jsonData = Resources.Load<TextAsset>(path);
			byte[] data = jsonData.bytes;
			var existingStream = new MemoryStream(data);

			Stream newStream = _DecryptionStream(existingStream, path + ".json");

			byte[] compressedJsonLength = new byte[4];
			newStream.ReadExactly(compressedJsonLength, 0, compressedJsonLength.Length);
			int bufferJsonLength = BitConverter.ToInt32(compressedJsonLength, 0);
			byte[] jsonDecoded = new byte[bufferJsonLength];
			newStream.ReadExactly(jsonDecoded, 0, jsonDecoded.Length);

			newStream.Close();

			var jsonString = Encoding.UTF8.GetString(jsonDecoded);

			try
			{
				FleetDesc desc = JsonUtility.FromJson<FleetDesc>(jsonString);
				desc.Resolve();

				return desc;
			}
			catch (Exception e)
			{
				M.LogErrorF("DataStore", "Unable to parse FleetDesc: {0}", path);
			}

			return null;
		}
	}
}
