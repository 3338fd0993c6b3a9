using UnityEngine;

/// <summary>
/// Similar to UIStretch, but adjusts the camera's rectangle instead of the widget's size.
/// Although the end result is the same, this approach allows you to use scaling system of your choice,
/// be it pixel-perfect, anchored, or other. In other words you could create a split-screen game that
/// is PC/Mobile friendly but is still pixel-perfect on mobiles, and uses full screen on larger screens.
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
	
	void Start()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}
	
	void LateUpdate()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			
			// Viewport rects are fractions of the screen with the origin at bottom-left, so y and
			// height come from the bottom-right point. Example: 800x600 screen, tl (100,500), br
			// (500,200) gives (0.125, 0.333, 0.5, 0.5).
			Rect rect = new Rect(
				tl.x / Screen.width,
				br.y / Screen.height,
				(br.x - tl.x) / Screen.width,
				(tl.y - br.y) / Screen.height);
			
			// The orthographic size follows the viewport's height fraction. With fullSize 1 and a
			// half-height rect, the size is 0.5.
			float screenSize = fullSize * rect.height;
			
			if (rect != mCam.rect)
			{
				mCam.rect = rect;
			}

			if (mCam.orthographicSize != screenSize)
			{
				mCam.orthographicSize = screenSize;
			}
		}
	}
}
