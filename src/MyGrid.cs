using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class MyGrid : MonoBehaviour
{
		[SerializeField]
		private bool onoff;
		[SerializeField]
		private List<Transform> myChildTrans;
		[SerializeField]
		private int childCount;
		[SerializeField]
		private float CellWidth;

		[SerializeField]
		private bool parentCenter;

		/// <summary>
		/// Runs in the editor and lines up the children left to right, CellWidth apart, from this
		/// object's x. When onoff is set, the cached list is cleared.
		/// </summary>
		private void OnValidate ()
		{
				if (onoff) {
						myChildTrans.Clear ();
						return;
				}
				childCount = transform.childCount;
		
				if (childCount == 0)
						return;
		
				// Children are cached only while the list is empty, so children added later are
				// left out until it is cleared. Children deleted since are dropped from it.
				myChildTrans.RemoveAll (my => my == null);
				if (myChildTrans.Count == 0) {
						foreach (Transform my in transform) {
								myChildTrans.Add (my);
						}
				}
		
				int num = 0;
				foreach (Transform my in myChildTrans) {
						my.positionX (transform.position.x + (num * CellWidth));
						num++;
				}
		}
}
