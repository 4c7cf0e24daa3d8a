/*
 * Five internal conditions: two container contexts, two property states and a value.
 */
namespace LitJson {
	internal enum Condition {

		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
