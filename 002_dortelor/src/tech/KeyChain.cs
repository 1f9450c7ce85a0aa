/*
 * Keeps string and JSON values under keys in one JSON file in Unity's persistent data path,
 * reached through the single KeyChain instance. There is no in-memory copy. Each find reads and
 * parses the whole file, and each add or remove reads it, changes one key and rewrites it
 * entirely. A missing file reads as an empty object, so the first write creates it.
 */
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace tech
{
	public sealed class KeyChain : IKeyChain
	{
		private KeyChain() {}

		private static readonly KeyChain _instance = new KeyChain();

		public static KeyChain Instance { get { return _instance; } }

		public string FindString(string key)
		{
			JObject json = ReadKeyChain();

			// An absent key gives null through the JObject indexer.
			return json == null ? null : (string)json[key];
		}

		public void AddString(string key, string value)
		{
			JObject json = ReadKeyChain();

			json[key] = value;

			WriteKeyChain(json);
		}

		public JObject FindJSON(string key)
		{
			JObject json = ReadKeyChain();

			// Null when the key is absent; the cast throws if the stored value is not a JSON
			// object.
			return (JObject)json[key];
		}

		public void AddJSON(string key, JObject json)
		{
			JObject keyChainJSON = ReadKeyChain();

			keyChainJSON[key] = json;

			WriteKeyChain(keyChainJSON);
		}

		public void RemoveItem(string key)
		{
			JObject keyChainJSON = ReadKeyChain();

			keyChainJSON.Remove(key);

			WriteKeyChain(keyChainJSON);
		}

		public JObject ReadKeyChain()
		{
			Debug.Log("ReadKeyChain: " + KeyChainConstants.SKY_SAV_FILENAME);

			if (File.Exists(KeyChainConstants.SKY_SAV_FILENAME))
			{
				return JObject.Parse(File.ReadAllText(KeyChainConstants.SKY_SAV_FILENAME));
			}
			else
			{
				return new JObject();
			}
		}

		public void WriteKeyChain(JObject obj)
		{
			Debug.Log("WriteKeyChain: " + KeyChainConstants.SKY_SAV_FILENAME);
			File.WriteAllText(KeyChainConstants.SKY_SAV_FILENAME, obj.ToString());
		}

		public void DeleteKeyChain()
		{
			// Empties the store by writing an empty object; the file itself stays on disk.
			if (ReadKeyChain() != null)
			{
				WriteKeyChain(new JObject());
			}
		}
	}

	public static class KeyChainConstants
	{
		/// <summary>
		/// Set once, when the type is first used.
		/// </summary>
		public static string SKY_SAV_FILENAME = Application.persistentDataPath + "/sky.sav";
	}
}
