/*
 * Holds a serialized id and writes it to the Unity log in End.
 */
using UnityEngine;

public class Sample : MonoBehaviour
{
		[SerializeField]
		private int id;

		private void Awake ()
		{
		}

		private void Start ()
		{
		}
	
		private void End ()
		{
				Debug.Log ("ID : " + id);
		}
}
