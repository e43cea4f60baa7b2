/*
 * Two conversion callbacks: an untyped object-to-object form and a typed TJson-to-TValue form.
 */
namespace LitJson {
	internal delegate object ImporterFunc (object input);
	public delegate TValue ImporterFunc<TJson, TValue> (TJson input);
}
