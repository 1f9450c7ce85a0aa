/*
 * Delegate pair that maps one input to a result: an internal untyped object form and a public
 * typed TJson-to-TValue form.
 */
namespace LitJson
{
	internal delegate object ImporterFunc (object input);
	public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}
