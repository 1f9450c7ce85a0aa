using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SportsData
{
    /// <summary>
    /// The default _id is the full type name, so there is one document of each type per player
    /// unless the id is set.
    /// </summary>
    [JsonObject]
    // All documents stored in the database require a string _id, and a string Type.
    public class Document
    {
        [JsonProperty]
        public string _id;

        [JsonProperty]
        public string Type;

        public Document()
        {
            Type = GetType().ToString();
            _id = Type;
        }

        /// <summary>
        /// Matches the default _id given by the constructor, so documents can be looked up by type.
        /// </summary>
        public static string MakeID<T>() where T:Document
        {
            return typeof(T).ToString();
        }
    }

    // A base class for documents stored in the database.
    //
    // All DB documents require a unique _id, and a Type, which help identify the document
    // in the DB, these are inherited from the Document base class.
    //
    // Each document may also contain an _rev identifier, which is stored here. _rev strings contain
    // a revision number, and a checksum. If a _rev identifier does not match the available document
    // in the database of the same _id, it is considered out of date, and cannot be overwritten.
    // On receving an updated value from the database, documents return their new _rev identifier.
    // 
    // This class allows for deserialization of documents from different document types without
    // knowledge of the contained Data value. This is useful for things like DBDoc revision checking.
    public class BaseDBDoc : Document
    {
        [JsonProperty]
        public string _rev;

        public BaseDBDoc() : base() { }
    }

    // A wrapper for all saveable DB documents to have common fields
    // 
    // This allows for documents to be plain-old-serializable classes, rather than require
    // anything special to support basic DB functionality.
    // 
    // This class serializes itself as follows:
    //     {
    //         "_id": <_id>,
    //         "Type": <Type>,
    //         "_rev": <_rev>,
    //         "Data": <Data>
    //     }
    // where <_id>, <Type>, <_rev> and <Data.Type> are a strings and Data is what we usually
    // consider as our documents' contents.
    public class DBDoc<T> : BaseDBDoc
    {
        [JsonProperty]
        public T Data;

        public DBDoc() : base() { }
    }
}
