/*
 * Job kinds; none is 0, the default of any eJob field.
 */
using UnityEngine;

[System.Serializable]
public enum eJob {
	none,
	passenger,
	escort,
	cargo,
	smuggle,
	attackTown
}
