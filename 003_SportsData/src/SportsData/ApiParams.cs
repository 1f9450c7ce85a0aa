//
//	ApiParams.cs -- utilities for API implementations
//

using System;
using System.Collections.Generic;

namespace SportsData
{
    /// <summary>
    /// Json.NET's OptIn mode serializes only the members marked JsonProperty: the random generator
    /// r, the ids queue and dirtyDocs. Tuning, time and the flags are left out.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ApiParams
    {
        public const string DummyItemId = "DUMMY";

        public ApiParams()
        {
            r = new dortelor.tech.hhRandom();
            ids = new List<string>();
			dirtyDocs = new HashSet<Document>(new DocumentEqualityComparer());
            // time is read once, when the instance is built. Energy changes made through this
            // instance all use that timestamp.
            time = new SportsTimeTicks(ServerTime.UtcNow);
        }

		/// <summary>
		/// When consumeIds is set, ids works as a first-in first-out queue and must have an entry,
		/// because reading index 0 of an empty list throws.
		/// </summary>
		public string CreateDocId<T>(T data)
        {
            string id;
            if (consumeIds)
            {
                id = ids[0];
                Console.WriteLine("Consuming ID: {0}", id);
                ids.RemoveAt(0);
            }
            else
            {
                // The id is the full runtime type name, an underscore and a new GUID, for example
                // SportsData.EnergyItemData_ followed by the GUID.
                string typeName = data.GetType().ToString();
                id = typeName + "_" + Guid.NewGuid().ToString();
                if (addToDocIds)
                {
                    ids.Add(id);
                }
            }
            return id;
        }

        public string GetMD5(string input)
        {
            // ASCII encoding turns any non-ASCII character into '?' before hashing. The result is
            // 32 lowercase hex digits with the dashes removed.
            byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes(input));
            string result = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            return result;
        }
		
		public void AddDirtyDoc(Document doc)
		{
			// Only a stub with _id and Type is stored, so the set holds keys rather than whole
			// documents. Null is ignored, and DocumentEqualityComparer decides what counts as a
			// duplicate.
			if(doc != null)
				dirtyDocs.Add(new Document() { _id = doc._id, Type = doc.Type });
		}
		
        public ITuningData tuning;
        public TuningSignature tuningSignature;
        [Newtonsoft.Json.JsonProperty]
        public dortelor.tech.hhRandom r;
        [Newtonsoft.Json.JsonProperty]
        public List<string> ids;
        [Newtonsoft.Json.JsonProperty]
		public HashSet<Document> dirtyDocs;
        public SportsTimeTicks time;
        public bool markDirtyDocs;
        public bool consumeIds = true;
        public bool addToDocIds = true;
    }
}
