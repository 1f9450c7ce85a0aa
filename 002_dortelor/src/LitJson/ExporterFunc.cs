/*
 * Delegate pair that takes a value and a JsonWriter: an internal form for object values and a
 * public typed form for T.
 */
namespace LitJson
{
	internal delegate void ExporterFunc (object obj, JsonWriter writer);
	public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
