/*
 * Each frame, it fits this camera's viewport to the screen area between two world transforms as
 * seen by the source camera. It hides this camera while topLeft is inactive.
 */
using UnityEngine;

/// <summary>
///与えられた効果です検出キャラクター/対象版などのメインアートを配置する場合に便利に取り付けられるようになっビューポートを使用し、全体的なUIの画面の奥で。
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if(sourceCamera==null){
			sourceCamera = Camera.main;
		}
	}
	
	void LateUpdate ()
	{
        if (topLeft != null && bottomRight != null) {
        	if (topLeft.gameObject.activeInHierarchy) {
				Vector3 sp0 = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 sp1 = sourceCamera.WorldToScreenPoint(bottomRight.position);
				// Converts screen points to 0–1 viewport units, e.g. a 1000x500 screen with sp0
				// (100,400) and sp1 (600,100) gives x 0.1, y 0.2, width 0.5, height 0.6.
				Rect rect = new Rect(sp0.x / Screen.width, sp1.y / Screen.height, (sp1.x - sp0.x) / Screen.width, (sp0.y - sp1.y) / Screen.height);
				float size = fullSize * rect.height;

				// Each value is assigned only when it differs from the current one.
				if (rect != mCam.rect) mCam.rect = rect;
				if (mCam.orthographicSize != size) mCam.orthographicSize = size;
				mCam.enabled = true;
			} else {
				mCam.enabled = false;
			}
        }
	}
}
