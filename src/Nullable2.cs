/*
 * Lets an instance be tested directly as a bool, true when non-null.
 */
using UnityEngine;

public class Nullable2 {
	public static implicit operator bool(Nullable2 o) { return o != null; }
}
