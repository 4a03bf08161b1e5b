/*
 * Each time the object is enabled, it moves linearly to the enemy's position over 2 seconds.
 */
using UnityEngine;

public class PlayerBeam : MonoBehaviour {
	
	void OnEnable () {
		OnBeam();
	}
	
	public void OnBeam () {
		iTween.MoveTo(this.gameObject, iTween.Hash("name", "move", "x", GameManager.Instance.enemyPosi.x, "y", GameManager.Instance.enemyPosi.y, "time", 2f, "oncomplete", "OnMoveComplete", "easetype", iTween.EaseType.linear ) );
	}
	

}
