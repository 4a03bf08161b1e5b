/*
 * Holds a puzzle manager reference and ignores every trigger contact.
 */
using UnityEngine;

public class Snap : MonoBehaviour {

	[SerializeField] private PlayPazzleManager playManager;

	void OnTriggerEnter(Collider other){
	}

}
