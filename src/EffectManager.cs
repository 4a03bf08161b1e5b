using UnityEngine;

public class EffectManager : MonoBehaviour {



	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


}
