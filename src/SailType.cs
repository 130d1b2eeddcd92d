using UnityEngine;

[System.Serializable]
public enum SailType {
	none,						// no sail type - enough assign
	square,						// square sail
	trapez,						// trapez
	fok,						// staysail, jib
	gafel,						// spanker/gaffel
	latin						// lateen
}
