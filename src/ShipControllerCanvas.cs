/*
 * Drives the player ship's on-screen steering overlay and turns mouse, turn, speed and strafe
 * input into a target direction and a speed ratio that other code reads through GetTargetDirection
 * and GetAccelRatio. Init must run first: it clones the marker's material and stores the ship
 * pointer that the speed, turn and mouse-control members use. Input arrives through
 * InputSystemManager events that are subscribed in Start and removed in OnDestroy. Manual steering
 * in travel mode pauses the voyage and cancels or arms automatic cruising through AINavManager.
 * Update then counts down and starts the cruising drive once the ship has stayed at high speed
 * long enough.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;

public partial class ShipControllerCanvas : MonoBehaviour
{
	/// <summary>
	/// The first instance to run Awake becomes the shared instance; later instances do not replace
	/// it.
	/// </summary>
	public static ShipControllerCanvas inst;
	[SerializeField] private Canvas worldSpaceCanvas_FollowPlayer;
	[SerializeField] private Canvas worldSpaceCanvas;
	[SerializeField] public Transform directionalMarker;
	[SerializeField] private Image directionalMarkerImage;
	[SerializeField] private MouseOverCheckerUI directionalHitArea;
	[SerializeField] private RectTransform shipTargetDirectionArrow;
	[SerializeField] private RectTransform shipFacingDirectionArrow;
	[SerializeField] private CanvasGroup strafingGrp;
	[SerializeField] private RectTransform strafingArrow;
	[SerializeField] private GameObject playerInteractionRange;
	[SerializeField] private GameObject playerEndangerArrowGrp;
	[SerializeField] private Transform playerEndangerArrowTemplate;
	
	[SerializeField] private RectTransform playerSelectionRingRect;

	[Header("Settings")]
	[SerializeField] private int maxRange = 100;
	[SerializeField] private int minRange = 30;
	[SerializeField] private Vector3 canvasOffset;
	[Header("Base colors")]
	[SerializeField] private Color autoBaseColor = new Color(0.5f, 0f, 0f, 0.5f);
	[SerializeField] private Color manualBaseColor = new Color(0f, 0.5f, 0f, 0.5f);
	[Header("Top colors")]
	[SerializeField] private Color autoTopColor = new Color(1f, 0.6f, 0f, 1f);
	[SerializeField] private Color manualTopColor = new Color(0.6f, 1f, 0f, 1f);
	/// <summary>
	/// Indexed 0 to 4 by ChangeColorMode modes 1 to 5, so the array needs at least five entries for
	/// every mode to work.
	/// </summary>
	[SerializeField] private CruisingSpeedColorPair[] modes;
	
	private bool isControlByMouse;
	private Material speedMaterial;

	public bool IsMouseDragging { get; private set; }

	/// <summary>
	/// speedRatio runs from -1 (full reverse) to 1 (full ahead). The smooth times are set to zero
	/// after mouse input, so the next smoothed rotation lands almost straight on its target.
	/// </summary>
	private float speedRatio = 0, smoothDampTimeDirection = 0f, smoothDampTimeRotation = 0f;

	/// <summary>
	/// Shader property IDs that InitMaterial looks up once, so later SetFloat and SetColor calls
	/// avoid string lookups.
	/// </summary>
	private int startTimeProperty, currentTimeProperty, targetSpeedProperty, currentSpeedProperty, autoModeProperty, matBaseColor, matTopColor;
	private bool isAutoPilotMode = true;
	/// <summary>
	/// Starts at -1 so that the first speed update never counts as a rise from level 0 and does not
	/// restart the shader timer.
	/// </summary>
	private int cachePrevSpeedLevel = -1;

	private float targetStrafingAlpha = 0f;
	private AirshipPointer currentPointer;

	private bool isRightMousePressed = false;
	private Vector2 cacheMousePos;
	private Vector3 currentMousePosition;
	private Vector3 targetDirection;
	private Vector3 velocityMarkerRotation;
	private Vector3 velocityPlaneRotation;
	/// <summary>
	/// Total screen distance the mouse has moved since the right button went down; it separates a
	/// click from a drag.
	/// </summary>
	private float mouseTraverseAccumDist;
	private bool isTravelClickNavigate;
	/// <summary>
	/// Static, so the battle click-navigate setting is shared by every instance and outlives any
	/// single canvas.
	/// </summary>
	private static bool isBattleClickNavigate;
	private bool isRightClickToStop;
	/// <summary>
	/// Measured in screen pixels of accumulated mouse travel.
	/// </summary>
	private const float draggingThreshold = 66f;
	
	private Transform playerSelectionRingTarget;

	public bool IsControlByMouse
	{
		get { return isControlByMouse; }
		set
		{
			isControlByMouse = value;
			// Needs Init to have run, because currentPointer is only assigned there.
			currentPointer.GetShip().StateController.IsMouseControl = value;
		}
	}

	public bool IsAutoPilotMode
	{
		get { return isAutoPilotMode; }
	}

	public bool IsTravelClickNavigate
	{
		get { return isTravelClickNavigate; }
		set { isTravelClickNavigate = value; }
	}

	public bool IsBattleClickNavigate
	{
		get { return isBattleClickNavigate; }
		set { isBattleClickNavigate = value; }
	}
	
	public RectTransform PlayerSelectionRingRect
	{
		get { return playerSelectionRingRect; }
	}

	public bool IsRightClickToStop
	{
		get { return isRightClickToStop; }
		set { isRightClickToStop = value; }
	}
	
	public void Init(AirshipPointer airship)
	{
		directionalMarker.gameObject.SetActive(false);
		shipTargetDirectionArrow.gameObject.SetActive(false);
		shipFacingDirectionArrow.gameObject.SetActive(false);

		// Clones the marker's material so that later shader changes affect only this marker and
		// not the shared asset.
		InitMaterial();

		currentPointer = airship;
	}

	void Awake()
	{
		if (inst == null)
		{
			inst = this;
		}
	}

	// Start is called before the first frame update
	void Start()
	{
		GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisibilityChanged;

		InputSystemManager.Inst.onStopCruising += OnStopCruisingCallback;
		InputSystemManager.Inst.onCruiseTowards += UpdateMousePosition;

		// PlayerPrefs.GetInt returns 0 for a missing key, so each of these options is on by
		// default and only a stored non-zero value turns it off.
		isTravelClickNavigate = PlayerPrefs.GetInt("Travel-Click-Navigate") == 0 ? true : false;
		isBattleClickNavigate = PlayerPrefs.GetInt("Battle-Click-Navigate") == 0 ? true : false;
		isRightClickToStop = PlayerPrefs.GetInt("Right-Click-To-Stop") == 0 ? true : false;
	}
	
	private void OnDestroy()
	{
		GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisibilityChanged;

		InputSystemManager.Inst.onStopCruising -= OnStopCruisingCallback;
		InputSystemManager.Inst.onCruiseTowards -= UpdateMousePosition;
	}

	private void Update()
	{
		if (speedMaterial != null) { speedMaterial.SetFloat(currentTimeProperty, Time.unscaledTime); }
		// Moves alpha about ten times the remaining gap per second toward its target; at 60 fps,
		// going from 0 toward 1 first steps by roughly 0.17.
		strafingGrp.alpha = strafingGrp.alpha + (targetStrafingAlpha - strafingGrp.alpha) * Time.deltaTime * 10;

		// Sums mouse travel while the right button is held until it passes the threshold; a
		// release after that point does not stop the ship.
		if (isRightMousePressed && !IsMouseDragging)
		{
			Vector2 newMousePos = Mouse.current.position.ReadValue();
			mouseTraverseAccumDist += Vector2.Distance(newMousePos, cacheMousePos);
			if (mouseTraverseAccumDist > draggingThreshold)
			{
				IsMouseDragging = true;
			}
			cacheMousePos = newMousePos;
		}
		
		if (playerSelectionRingTarget != null)
		{
			playerSelectionRingRect.position = playerSelectionRingTarget.position;
		}

		// Manual cruising countdown: it runs only in travel mode after the tutorial encounter,
		// under manual control, while AINavManager allows the countdown and the ship is back on
		// its normal routine.
		if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL 
		    && TimelineManager.Inst.IsTutorialEncounterEnded 
		    && isAutoPilotMode == false 
		    && AINavManager.Inst.AllowManualCruisingCountdown 
		    && PlayerManager.Inst.Airship.GetPlayerShip().navData.IsBackToNormalRoutine)
		{
			if (AINavManager.Inst.FinishedCountdownManualCruising == false)
			{
				if (AINavManager.Inst.currentManualCountdown > 0f)
				{
					// Unscaled time keeps the countdown running even when the game's time scale is
					// changed.
					AINavManager.Inst.currentManualCountdown -= Time.unscaledDeltaTime;
				}
				else
				{
					if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted == false
					    && PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated == false)
					{
						// Forces full speed before the drive starts. If the drive fails to start,
						// the countdown restarts from the fleet readying time and the attempt
						// repeats later.
						if (speedRatio < 1f)
						{
							SetSpeedRatio(1f);
						}
						if (PlayerManager.Inst.Airship.CruisingProcesser.ProcessStartingDrive())
						{
							AINavManager.Inst.SetFinishedCountdownManualCruising(true);
						}
						else
						{
							AINavManager.Inst.ResetCurrentManualCountdown(PlayerManager.Inst.Airship.CruisingProcesser.fleetReadyingTime);
						}
					}
				}
			}
			else if (PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated && AINavManager.Inst.AllowManualCruisingCountdown)
			{
				// When cruising is active, the destination keeps being pushed ahead of the ship
				// every frame, so the drive carries on in the current heading.
				PlayerManager.Inst.Airship.Location.SetShipDestToForwardForManualCruising();
			}
		}
	}

	private void OnStopCruisingCallback(Hashtable tempData)
	{
		// Events outside the hit area are ignored, so they leave the pressed and drag state as it
		// was.
		if (!directionalHitArea.IsPointerOver())
		{
			return;
		}
		
		isRightMousePressed = (bool) tempData["isPressed"];
		bool isReleased = (bool) tempData["isReleased"];
		if (isRightMousePressed)
		{
			mouseTraverseAccumDist = 0f;
			IsMouseDragging = false;
			cacheMousePos = Mouse.current.position.ReadValue();
		}
		else if (!isRightMousePressed && isReleased && isRightClickToStop && !IsMouseDragging)
		{
			if(!isAutoPilotMode)
			{
				CancelControl();
				ChangeColorMode(1);
				SetSpeedMaterialParameters(1f, -1f, true);
			}
			CancelCruisingOnManual();
		}
	}

	private void OnGlobalUiVisibilityChanged(bool newVisibility)
	{
		worldSpaceCanvas_FollowPlayer.enabled = newVisibility;
		worldSpaceCanvas.enabled = newVisibility;
	}

	private void UpdateMousePosition(InputValue value)
	{
		if (!directionalHitArea.IsPointerOver())
		{
			return;
		}
		// Each mode's click-navigate setting can veto the input; modes other than TRAVEL, BATTLE
		// and PVP pass through without a check.
		var Mode = SceneController.Inst.GetCurrentGameMode();
		switch (Mode)
		{
			case AbstractGameModeController.GameMode.TRAVEL:
				if (!isTravelClickNavigate)
				{
					return;
				}
				break;
			case AbstractGameModeController.GameMode.BATTLE:
				if (!isBattleClickNavigate)
				{
					return;
				}
				break;
			case AbstractGameModeController.GameMode.PVP:
				if (!isBattleClickNavigate)
				{
					return;
				}
				break;
		}
		
		Vector2 mousePos = value.Get<Vector2>();
		// isAuto false applies the manual colours, whatever the mode number.
		ChangeColorMode(6, false);
		RectTransformUtility.ScreenPointToWorldPointInRectangle(shipTargetDirectionArrow, mousePos, CameraManager.Inst.MainCamera, out currentMousePosition);

		// The distance from the arrow to the cursor sets the speed. With the defaults 30 and 100,
		// a distance of 65 gives (65-30)/70 = 0.5, and anything under 30 gives 0.
		float magnitude = Vector3.Distance(this.shipTargetDirectionArrow.position, currentMousePosition);
		targetDirection = Vector3.Normalize(currentMousePosition - this.shipTargetDirectionArrow.position);

		magnitude = Mathf.Clamp(magnitude, minRange, maxRange);

		smoothDampTimeDirection =  smoothDampTimeRotation = 0f;

		SetSpeedRatio(Mathf.InverseLerp(minRange, maxRange, magnitude));
		IsControlByMouse = true;
		
		if (Mouse.current.leftButton.wasPressedThisFrame && directionalHitArea.isActiveAndEnabled)
		{
			AkSoundEngine.PostEvent("Play_GUI_Click_Empty", CameraManager.Inst.MainCamera.gameObject);
		}

		if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL && 
		    isTravelClickNavigate && TimelineManager.Inst.IsTutorialEncounterEnded)
		{
			PauseVoyageOnManual();
			CancelCruisingOnManual();
			// Clicking far enough out (ratio 0.9 or more) while the cruising toggle is on arms the
			// countdown that Update runs.
			if (AINavManager.Inst.IsCruisingToggleOn && speedRatio >= 0.9f && !AINavManager.Inst.AllowManualCruisingCountdown)
			{
				AINavManager.Inst.AllowManualCruising();
			}
		}
	}

	private void CancelCruisingOnManual()
	{
		// Only in travel mode after the tutorial. It stops an active or finished cruise with a
		// floating notice, or otherwise withdraws and resets a pending countdown.
		if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL
		    && TimelineManager.Inst.IsTutorialEncounterEnded)
		{
			if (PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated || AINavManager.Inst.FinishedCountdownManualCruising)
			{
				FloatingTextManager.inst.DisplayTextOverPlayerAirshipInTravel(LocalizationManager.Inst.GetLocalizedValue("travel_floating_cruisinghalted"), false);
				if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
				{
					PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising(false);
				}
				if (AINavManager.Inst.AllowManualCruisingCountdown)
				{
					AINavManager.Inst.DisableAllowManualCruising();
				}
			}
			else
			{
				if (AINavManager.Inst.AllowManualCruisingCountdown)
				{
					AINavManager.Inst.DisableAllowManualCruising();
				}
				AINavManager.Inst.ResetAllowManualCruisingCountdown();
			}
			// If the ship is still off its normal routine, its nav data is reset with sensors
			// disabled, then checked again.
			if (PlayerManager.Inst.Airship.GetPlayerShip().navData.IsBackToNormalRoutine == false)
			{
				PlayerManager.Inst.Airship.GetPlayerShip().navData.SetDisableSensors(true);
				PlayerManager.Inst.Airship.GetPlayerShip().navData.Reset(PlayerManager.Inst.Airship.GetPlayerShip());
				PlayerManager.Inst.Airship.GetPlayerShip().navData.CheckBackToNormalRoutine();
			}
		}
	}

	private void PauseVoyageOnManual()
	{
		if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL)
		{
			// The voyage is paused only if a destination exists on the ship or in the profile, and
			// only when it is not already paused or cancelled.
			if(PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetDestinationPos() != null || PlayerManager.Inst.Profile.DestinationCoords != null)
			{
				if (!WorldMap.IsPauseOrCancelVoyage)
				{
					PersistencePanel.Inst.worldmap.PauseVoyage();
				}
			}
		}
	}

	public void UpdateForwardSpeed(float value)
	{
		// With no input and the ratio at or below zero, the ratio settles to 0. The target
		// direction is cleared only when it is within 0.5 degrees of the ship's forward axis.
		if (value == 0 && speedRatio <= 0)
		{
			float angle = Vector3.Angle(targetDirection, currentPointer.GetShip().transform.forward);

			if (angle <= 0.5f)
			{
				targetDirection = Vector3.zero;
			}

			speedRatio = 0;
			return;
		}
		
		// Starting to move with no direction set adopts the ship's current forward axis, so speed
		// input alone moves the ship straight ahead.
		if (targetDirection == Vector3.zero && (speedRatio != 0 || value != 0))
		{
			targetDirection = currentPointer.GetShip().transform.forward;
		}
		
		speedRatio = Mathf.Clamp(speedRatio + value, -1, 1);
		ChangeColorMode(6, false);
		// The current-speed level is taken one step ahead of the stored ratio: from 0.5 with value
		// 0.1, the ratio becomes 0.6 and the level is computed from 0.7.
		SetSpeedMaterialParameters(speedRatio, Mathf.Clamp(speedRatio + value, -1, 1), false);
		
		if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL 
		    && TimelineManager.Inst.IsTutorialEncounterEnded)
		{
			PauseVoyageOnManual();
			// Above 0.9 with the cruising toggle on, the countdown is armed; any lower speed, or
			// the toggle being off, cancels cruising.
			if (AINavManager.Inst.IsCruisingToggleOn)
			{
				if (speedRatio >= 0.9f)
				{
					if (!AINavManager.Inst.AllowManualCruisingCountdown)
					{
						AINavManager.Inst.AllowManualCruising();
					}
				}
				else
				{
					CancelCruisingOnManual();
				}
			}
			else
			{
				CancelCruisingOnManual();
			}
		}
	}
	
	private void SetSpeedRatio(float targetRatio)
	{
		speedRatio = targetRatio;
		SetSpeedMaterialParameters(speedRatio, speedRatio, false);
		// The timer is restarted only while the marker is hidden, so a visible marker's animation
		// is not interrupted.
		if (!directionalMarker.gameObject.activeInHierarchy)
		{
			ResetSpeedMaterialTimer();
		}
	}

	public void UpdateTurnDirection(float value)
	{
		if (value != 0)
		{
			if (targetDirection == Vector3.zero)
			{
				targetDirection = currentPointer.GetShip().transform.forward;
			}

			// Each call turns the direction about the Y axis by value times 30 degrees; a value of
			// 1 gives a 30-degree turn.
			targetDirection = Quaternion.Euler(0, value * 30f, 0) * targetDirection;
			
			CancelCruisingOnManual();
			PauseVoyageOnManual();
		}
	}

	public void SetTurnDirection(float value)
	{
		// A non-zero value snaps the target to the ship's current forward axis, and zero clears
		// it.
		if (value != 0)
		{
			targetDirection = currentPointer.GetShip().transform.forward;
			
			CancelCruisingOnManual();
			PauseVoyageOnManual();
		}
		else
		{
			targetDirection = Vector3.zero;
		}
	}

	public void UpdatePlayerPosition(Vector3 playerPos)
	{
		worldSpaceCanvas_FollowPlayer.transform.position = playerPos + canvasOffset;
	}

	public void UpdatePlayerArrowFacingDirection(Quaternion playerRot)
	{
		// The extra 90-degree turn about X lays the arrow flat relative to the ship rotation.
		shipFacingDirectionArrow.localRotation = playerRot * Quaternion.AngleAxis(90f, Vector3.right);
	}

	public void CancelControl()
	{
		targetDirection = Vector3.zero;
		speedRatio = 0;
	}

	public Vector3 GetTargetDirection()
	{
		return targetDirection;
	}

	public float GetAccelRatio()
	{
		return speedRatio;
	}

	private void InitMaterial()
	{
		Image img = directionalMarkerImage;
		speedMaterial = Instantiate(img.material);
		img.material = speedMaterial;
		startTimeProperty = Shader.PropertyToID("_StartTime");
		currentTimeProperty = Shader.PropertyToID("_CurrentTime");
		targetSpeedProperty = Shader.PropertyToID("_TargetSpeed");
		currentSpeedProperty = Shader.PropertyToID("_CurrentSpeed");
		autoModeProperty = Shader.PropertyToID("_AutoModeColor");

		matBaseColor = Shader.PropertyToID("_AutoBaseColor");
		matTopColor = Shader.PropertyToID("_AutoTopColor");
	}

	public void SetSpeedMaterialParameters(float targetSpeedRatio = -1, float currentSpeedRatio = -1, bool isAuto = true)
	{
		if (speedMaterial)
		{
			// -1 means "leave unchanged" for either ratio. In auto mode the target is treated as a
			// level and truncated; in manual mode a ratio of 0.4 maps to round(1.2) = 1. The
			// target level is never below 1.
			if (targetSpeedRatio != -1)
			{
				int targetLevel = 0;
				if (isAuto)
				{
					targetLevel = (int) targetSpeedRatio;
				}
				else
				{
					targetLevel = Mathf.RoundToInt(Mathf.Lerp(0, 3, targetSpeedRatio));
				}
				targetLevel = Mathf.Max(1, targetLevel);
				speedMaterial.SetFloat(targetSpeedProperty, targetLevel);
			}

			if (currentSpeedRatio != -1)
			{
				// Mathf.Lerp clamps its input, so reverse ratios give level 0. Any ratio above
				// 0.01 shows at least level 1, for example 0.1 maps to round(0.3) = 0 and is then
				// raised to 1.
				int level = Mathf.RoundToInt(Mathf.Lerp(0, 3, currentSpeedRatio));
				if (currentSpeedRatio > 0.01f)
				{
					level = Mathf.Max(1, level);
				}
				speedMaterial.SetFloat(currentSpeedProperty, level);
				// Only a rise from level 0 restarts the shader's start time, so the animation
				// begins again when the ship starts moving.
				if (cachePrevSpeedLevel < level && cachePrevSpeedLevel == 0)
				{
					speedMaterial.SetFloat(startTimeProperty, Time.unscaledTime);
				}
				cachePrevSpeedLevel = level;
			}
		}
	}

	/// <summary>
	/// Values 1 to 4 match ChangeColorMode's numbered cases.
	/// </summary>
	public enum SpdIndColor { normal = 1, acceleration, highestSpd, cancelDrive }

	public void ChangeColorMode(SpdIndColor mode) => ChangeColorMode((int)mode);

	public void ChangeColorMode(int mode, bool isAuto = true)
	{
		// Manual mode always uses the manual colour pair. Auto modes 1 and 2 tint the mode's base
		// colour and mode 3 tints its top colour, each keeping the mode colour's own alpha.
		// Unknown numbers fall back to mode 1.
		if (!isAuto)
		{
			speedMaterial.SetColor(matBaseColor, manualBaseColor);
			speedMaterial.SetColor(matTopColor, manualTopColor);
		}
		else
		{
			switch (mode)
			{
				case 1:
					Color color1 = modes[0].BaseColor + autoBaseColor;
					color1.a = modes[0].BaseColor.a;
					speedMaterial.SetColor(matBaseColor, color1);
					speedMaterial.SetColor(matTopColor, modes[0].TopColor);
					break;
				case 2:
					Color color2 = modes[1].BaseColor + autoBaseColor;
					color2.a = modes[1].BaseColor.a;
					speedMaterial.SetColor(matBaseColor, color2);
					speedMaterial.SetColor(matTopColor, modes[1].TopColor);
					break;
				case 3:
					Color color3 = modes[2].TopColor + autoTopColor;
					color3.a = modes[2].TopColor.a;
					speedMaterial.SetColor(matBaseColor, autoBaseColor);
					speedMaterial.SetColor(matTopColor, color3);
					break;
				case 4:
					speedMaterial.SetColor(matBaseColor, modes[3].BaseColor);
					speedMaterial.SetColor(matTopColor, modes[3].TopColor);
					break;
				case 5:
					speedMaterial.SetColor(matBaseColor, modes[4].BaseColor);
					speedMaterial.SetColor(matTopColor, modes[4].TopColor);
					break;
				case 6:
					speedMaterial.SetColor(matBaseColor, autoBaseColor);
					speedMaterial.SetColor(matTopColor, autoTopColor);
					break;
				default:
					ChangeColorMode(1);
					break;
			}
		}
	}
	
	public void SetControlModeAndUpdateSpeedMaterial(bool isAutoPilotMode)
	{
		// Acts only on an actual change, so the floating notice is not shown again for a repeated
		// setting.
		if (this.isAutoPilotMode != isAutoPilotMode)
		{
			this.isAutoPilotMode = isAutoPilotMode;
			FloatingTextManager.inst.DisplayPlayerControlModeChange(isAutoPilotMode);
			if (speedMaterial)
			{
				speedMaterial.SetFloat(autoModeProperty, this.isAutoPilotMode ? 1 : 0);
			}
		}
	}

	public void UpdateDirectionToCurrentDirection()
	{
		Vector3 playerPos = worldSpaceCanvas_FollowPlayer.transform.position;
		// Reverse speed flips the direction. The marker sits between minRange and maxRange from
		// the player, for example 65 at ratio 0.5 with the defaults. LookRotation with world up as
		// forward makes the marker's up axis point along the direction.
		Vector3 direction = speedRatio >= 0 ? targetDirection : -targetDirection;
		directionalMarker.position = playerPos + Mathf.Lerp(minRange, maxRange, speedRatio) * direction;
		Quaternion rot = Quaternion.LookRotation(Vector3.up, direction);
		directionalMarker.rotation = rot;
	}

	public void UpdateRotationToCurrentDirection()
	{
		Quaternion rot = Quaternion.LookRotation(Vector3.up, targetDirection);
		shipTargetDirectionArrow.rotation = rot;
	}

	private void ResetSpeedMaterialTimer()
	{
		speedMaterial.SetFloat(startTimeProperty, Time.unscaledTime);
	}

	public void SetAutoPilotDestination(Vector3 destPos)
	{
		Vector3 sourcePos = worldSpaceCanvas_FollowPlayer.transform.position;
		Vector3 desiredDirection = Vector3.Normalize(destPos - sourcePos);
		Quaternion lookRotation = Quaternion.LookRotation(Vector3.up, desiredDirection);
		// Placement uses the marker's up axis from before this call's rotation. Each call moves
		// the marker only part of the way toward the destination bearing, except right after mouse
		// input, when the smooth time is zero.
		directionalMarker.SetPositionAndRotation(sourcePos + minRange * directionalMarker.up, 
			SmoothDampQuaternion(directionalMarker.rotation, lookRotation, ref velocityMarkerRotation, smoothDampTimeDirection));
		smoothDampTimeDirection = 0.2f;
	}

	public void SetAutoPlaneRotation(Quaternion lookRotation)
	{
		shipTargetDirectionArrow.rotation = SmoothDampQuaternion(shipTargetDirectionArrow.rotation, lookRotation, 
			ref velocityPlaneRotation, smoothDampTimeRotation);
		smoothDampTimeRotation = 0.2f;
	}

	public void SwitchModeDisplayGUIIndicator(AbstractGameModeController.GameMode gameMode)
	{
		switch (gameMode)
		{
			// Travel shows the marker without the battle arrows and clears the selection ring; the
			// battle modes show both arrows. Other modes leave the display unchanged.
			case AbstractGameModeController.GameMode.TRAVEL:
				directionalMarker.gameObject.SetActive(true);
				shipTargetDirectionArrow.gameObject.SetActive(false);
				shipFacingDirectionArrow.gameObject.SetActive(false);
				playerEndangerArrowGrp.SetActive(true);
				playerInteractionRange.SetActive(true);
				SetDirectionalEnable(true);
				SetPlayerSelectionRingTarget(null);
				break;
			case AbstractGameModeController.GameMode.BATTLE:
			case AbstractGameModeController.GameMode.PVP:
			case AbstractGameModeController.GameMode.TUTORIAL_COMBAT:
				directionalMarker.gameObject.SetActive(true);
				shipTargetDirectionArrow.gameObject.SetActive(true);
				shipFacingDirectionArrow.gameObject.SetActive(true);
				playerInteractionRange.SetActive(false);
				playerEndangerArrowGrp.SetActive(false);
				break;
		}
	}

	public void SetDirectionalEnable(bool enable)
	{
		if (directionalMarkerImage.enabled != enable)
		{
			directionalMarkerImage.enabled = enable;
		}
	}
	
	public bool IsMouseOverOnCanvas()
	{
		return directionalHitArea.IsPointerOver();
	}

	private Quaternion SmoothDampQuaternion(Quaternion current, Quaternion target, ref Vector3 currentVelocity, float smoothTime)
	{
		Vector3 c = current.eulerAngles;
		Vector3 t = target.eulerAngles;

		// Each Euler angle is damped on its own with unscaled time, and the velocity is kept in
		// the caller's field across frames, so smoothing continues while the time scale is
		// changed.
		return Quaternion.Euler(
			Mathf.SmoothDampAngle(c.x, t.x, ref currentVelocity.x, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime),
			Mathf.SmoothDampAngle(c.y, t.y, ref currentVelocity.y, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime),
			Mathf.SmoothDampAngle(c.z, t.z, ref currentVelocity.z, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime)
		);
	}
	
	public void SetStrafingValue(float val)
	{
		// A near-zero value fades the strafing arrow out; otherwise the arrow faces one way for
		// positive values and is turned 180 degrees for negative ones.
		targetStrafingAlpha = Mathf.Approximately(val, 0f) ? 0 : 1;
		
		if (!Mathf.Approximately(0f, val))
		{
			if (val != 0)
			{
				CancelCruisingOnManual();
				PauseVoyageOnManual();
			}
				
			if (val > 0)
			{
				strafingArrow.localEulerAngles = new Vector3(0, 0, 180);
			}
			else
			{
				strafingArrow.localEulerAngles = Vector3.zero;
			}
		}
	}
	
	public void CreatePlayerEndangerArrow(BattleLocationPoint battleLocationPoint)
	{
		Transform trans = Instantiate(playerEndangerArrowTemplate);
		trans.SetParent(playerEndangerArrowGrp.transform);
		// The template's local transform is copied after parenting, so the copy lines up exactly
		// with the template inside the group.
		trans.transform.localPosition = playerEndangerArrowTemplate.transform.localPosition;
		trans.transform.localRotation = playerEndangerArrowTemplate.transform.localRotation;
		trans.transform.localScale = playerEndangerArrowTemplate.transform.localScale;
		trans.gameObject.SetActive(true);
		trans.name = battleLocationPoint.EncounterData.Introducetext + "_Arrow";
		trans.GetComponent<PlayerEndangerArrow>().Setup(battleLocationPoint);
	}

	public void CleanupPlayerEndangerArrow()
	{
		Transform trans = playerEndangerArrowGrp.transform;
		// Iterates backwards so destroying does not disturb the indices still to visit; child 0 is
		// kept.
		for (int i = trans.childCount - 1; i >= 1; i--)
		{
			Destroy(trans.GetChild(i).gameObject);
		}
	}

	public void SetPlayerSelectionRingTarget(Airship target)
	{
		if (playerSelectionRingRect == null)
		{
			return;
		}

		if (target == null)
		{
			playerSelectionRingTarget = null;
			playerSelectionRingRect.gameObject.SetActive(false);
			return;
		}
		
		playerSelectionRingRect.GetComponent<Animator>().SetTrigger("Reset");
		// The ring size comes from the larger horizontal side of the collider plus 50 padding; a
		// 120 by 80 footprint gives 170. Update then keeps the ring on the target's position.
		float maxSide = Mathf.Max(target.MasterCollider.bounds.size.x, target.MasterCollider.bounds.size.z);
		float padding = 50;

		playerSelectionRingTarget = target.transform;
		playerSelectionRingRect.sizeDelta = Vector2.one * (maxSide + padding);
		playerSelectionRingRect.gameObject.SetActive(true);
	}
}
