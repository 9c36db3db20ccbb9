/*
 * Pillarboxes or letterboxes the screen to a 1280:720 render area. Whenever the screen size
 * changes, Update sizes and places two border RectTransforms over the surplus and records which
 * sides they cover. When a SceneController instance exists, it also sets the main camera's field
 * of view. It then stores the usable pixel rectangle in screenClampedValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForceAspectRatioBorderCanvas : MonoBehaviour
{
	public enum EBorderPlacement
	{
		None,
		LeftRight,  //Screen: 16:9, Render: 21:9
		TopBottom,  //Screen: 21:9, Render: 16:9
	}

	public static ForceAspectRatioBorderCanvas inst;

	[SerializeField] private float defaultFov = 50f;

	/// <summary>
	/// Starting at -1 makes the first Update always see a change and lay out the borders.
	/// </summary>
	private int cacheScreenWidth = -1;
	private int cacheScreenHeight = -1;

	[SerializeField] private RectTransform Border1;
	[SerializeField] private RectTransform Border2;

	[Header("Information")]
	public EBorderPlacement borderPlacement;
	public Vector2 screenSize = Vector2.zero;
	public Vector2 borderSize = Vector2.zero;
	public Vector4 screenClampedValue; // x - left, y - right, z - bottom, w - top

	//Call Awake before On Screen Rect Transform
	void Awake()
	{
		// Only the first instance to wake becomes inst; later ones leave it unchanged.
		if (!inst)
		{
			inst = this;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (cacheScreenWidth != Screen.width || cacheScreenHeight != Screen.height)
		{
			screenSize = new Vector2(Screen.width, Screen.height);
			cacheScreenWidth = Screen.width;
			cacheScreenHeight = Screen.height;

			float aspect = (float)Screen.width / Screen.height;
			float targetAspect = 1280f / 720f;

			if (aspect >= targetAspect)
			{
				// Example 2560x1080: the render width is 1920 and the surplus 640, so each border
				// is 320 by 1080, offset by ±(160 + 960) = ±1120.
				float widthValue = Screen.height * targetAspect;
				float difference = Screen.width - widthValue;
				borderSize = new Vector2(difference * 0.5f, Screen.height);
				Border1.sizeDelta = borderSize + new Vector2(1, 0);
				Border2.sizeDelta = borderSize + new Vector2(1, 0);
				float borderPos = borderSize.x * 0.5f + widthValue * 0.5f;
				Border1.anchoredPosition = new Vector2(-borderPos, 0);
				Border2.anchoredPosition = new Vector2(borderPos, 0);
				borderPlacement = EBorderPlacement.LeftRight;

				if (SceneController.Inst)
				{
					CameraManager.Inst.MainCamera.fieldOfView = defaultFov;
				}
			}
			else
			{
				float heightValue = Screen.width / targetAspect;
				float difference = Screen.height - heightValue;
				borderSize = new Vector2(Screen.width, difference * 0.5f);
				Border1.sizeDelta = borderSize + new Vector2(0, 1);
				Border2.sizeDelta = borderSize + new Vector2(0, 1);
				float borderPos = borderSize.y * 0.5f + heightValue * 0.5f;
				Border1.anchoredPosition = new Vector2(0, -borderPos);
				Border2.anchoredPosition = new Vector2(0, borderPos);
				borderPlacement = EBorderPlacement.TopBottom;

				//Handle FOV for Gameplay Only
				if (SceneController.Inst)
				{
					// Makes the 16:9 band keep defaultFov vertically while the full height widens
					// it; e.g. 1280x1024 gives a band height of 720, units = 360 / tan 25° ≈ 772,
					// and 2·atan(512 / 772) ≈ 67.1 degrees.
					const float HALF = 0.5f;
					var height = screenSize.y * HALF;
					var width = heightValue * HALF;
					var fieldOfView = defaultFov * HALF * Mathf.Deg2Rad;
					var tanOfView = Mathf.Tan(fieldOfView);
					var unitsPerDistance = width / tanOfView;
					var direBearing = Mathf.Atan(height / unitsPerDistance);
					var deg = direBearing * 2 * Mathf.Rad2Deg;

					CameraManager.Inst.MainCamera.fieldOfView = deg;
				}
			}

			CalculateAndUpdateScreenClampValue();
		}
	}

	void CalculateAndUpdateScreenClampValue()
	{
		if (borderPlacement == EBorderPlacement.LeftRight)
		{
			// For 2560x1080 this gives left 320, right 2240, bottom 0, top 1080.
			screenClampedValue.x = borderSize.x;
			screenClampedValue.y = screenSize.x - borderSize.x;
			screenClampedValue.z = 0;
			screenClampedValue.w = screenSize.y;
		}
		else if (borderPlacement == EBorderPlacement.TopBottom)
		{
			screenClampedValue.x = 0;
			screenClampedValue.y = screenSize.x;
			screenClampedValue.z = borderSize.y;
			screenClampedValue.w = screenSize.y - borderSize.y;
		}
	}
}
