/*
 * Holds two string arrays together in one serializable object, storing the references passed to
 * the constructor.
 */
using System;

[Serializable]
public class TwoStringArrays {
	public string[] array1;
	public string[] array2;

	public TwoStringArrays(string[] arr1, string[] arr2) {
		array1 = arr1;
		array2 = arr2;
	}
}
