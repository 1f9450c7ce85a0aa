/*
 * Holds an ID and a revision string, both set together by the two-argument constructor.
 */
namespace Sky {
    public struct LongLivedEventDeleteData
    {
        public string ID;
        public string Rev;

        public LongLivedEventDeleteData(string id, string rev)
        {
            ID = id;
            Rev = rev;
        }
    }
}
