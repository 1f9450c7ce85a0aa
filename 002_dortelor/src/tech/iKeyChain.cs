using Newtonsoft.Json.Linq;

namespace tech
{
	/// <summary>
	/// Values are stored under string keys as plain strings or as Newtonsoft JObjects. ReadKeyChain
	/// and WriteKeyChain pass the whole store as one JObject.
	/// </summary>
	internal interface IKeyChain
	{
		// Searches keychain for a certain key
		string       FindString 					( string key );

		// Adds a string to the keychain for the specified key
		void 		 AddString 						( string key, string value );

		// Searches keychain for a specified key and returns the value
		JObject 	 FindJSON 						( string key );

		// Adds JSON do the keychain with specified key
		void 		 AddJSON 						( string key, JObject json );

		// Removes specified key from the Key Chain
		void 		 RemoveItem 					( string key );

		// Returns the entire Key Chain
		JObject 	 ReadKeyChain 					();

		// Writes the entire Key Chain
		void 		 WriteKeyChain 					( JObject obj );

		// Clears out entire Key Chain
		void 		 DeleteKeyChain 				();
	}
}
