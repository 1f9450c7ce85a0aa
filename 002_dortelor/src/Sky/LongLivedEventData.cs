/*
 * Base event type carrying only a LongLivedEventType tag, which the Sky event payloads extend.
 */
namespace Sky {
    public class LongLivedEventData {
        public LongLivedEventType EventType;
    }
}
