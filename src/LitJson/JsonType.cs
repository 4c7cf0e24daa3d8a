/*
 * Enumerates JSON value kinds, with None first so a default value is zero.
 */
using System;

namespace LitJson
{
	public enum JsonType {
		None,

		Object,
		Array,
		String,
        Int,
        Long,
        Single,
        Double,
		Boolean
	}
}
