/*
 * Declares the delegate shapes: exporters write an object to a JsonWriter, importers convert an
 * input, each with internal untyped and public generic forms.
 */
using System;

namespace LitJson {
	internal delegate void ExporterFunc         (Object obj, JsonWriter writer);
	public   delegate void ExporterFunc<T>     (T obj, JsonWriter writer);

	internal delegate Object ImporterFunc       (Object input);
	public   delegate TValue ImporterFunc<TJson, TValue> (TJson input);

	public delegate IJsonWrapper WrapperFactory ();
}
