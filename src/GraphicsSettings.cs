/*
 * Chooses a graphics quality level and applies it to Unity's quality settings, post-processing,
 * the target frame rate and per-level events. Awake reads the stored setting from the scene's
 * settings controller and picks handheld or generic frame-rate caps before applying. Setting the
 * GraphicsQuality property saves the new level and reapplies it, and ignores unchanged values.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Fentalia;

public class GraphicsSettings : MonoBehaviour {
	[SerializeField]
	private PostProcessingController _postProcessingController;
	[SerializeField]
	private UnityEvent		_normal,
							_good,
							_perfect;

	[SerializeField] 
	private DeviceFpsSettings _genericFpsSettings = new DeviceFpsSettings(30, 30, 60);
	[SerializeField]
	private DeviceFpsSettings _handheldFpsSettings = new DeviceFpsSettings(30, 30, 60);

	private SettingsController	_settingsController;

	private GraphicsQuality		_graphicsQuality;
	private DeviceFpsSettings	_fpsSettings;

	[System.Serializable]
	public struct DeviceFpsSettings {
		public int Normal;
		public int Good;
		public int Perfect;

		public DeviceFpsSettings(int normal, int good, int perfect) 
		{
			Normal = normal;
			Good = good;
			Perfect = perfect;
		}
	}

	void Awake() {
		_settingsController = SceneSingleton<GameScene>.Instance.SettingsController;

		int graphicsSetting = _settingsController.GraphicsQualitySetting;
		// A stored -1 means no choice was saved, so the device type decides. Any other value is
		// cast straight to the enum.
		_graphicsQuality = graphicsSetting == -1 ? GetRecomendedGraphicsQuality() : (GraphicsQuality) graphicsSetting;
		// This must run before UpdateGraphicsQuality, which reads _fpsSettings to set the frame
		// rate.
		_fpsSettings = GetDeviceFpsSettings();

		UpdateGraphicsQuality();
	}

	public GraphicsQuality GraphicsQuality
	{
		get { return _graphicsQuality; }
		set 
		{
			if (value == _graphicsQuality)
				return;

			_graphicsQuality = value;
			_settingsController.GraphicsQualitySetting = (int) _graphicsQuality;
			UpdateGraphicsQuality();
		}
	}

	public void SetPostProcessingEnabled(bool isEnabled) {
		_postProcessingController.SetPostProcessingEnabled(isEnabled);
	}

	void UpdateGraphicsQuality() {
		// The enum's integer value is used directly as the index into Unity's quality levels.
		QualitySettings.SetQualityLevel((int) _graphicsQuality);
		_postProcessingController.SetGraphicsQuality(_graphicsQuality);
		InvokeGraphicsQualityEvent();
	}

	private void InvokeGraphicsQualityEvent() {
		// A value outside these three cases leaves the frame rate unchanged and fires no event.
		switch (_graphicsQuality) {
			case GraphicsQuality.Normal:
				Application.targetFrameRate = _fpsSettings.Normal;
				_normal.Invoke();
				break;
			case GraphicsQuality.Good:
				Application.targetFrameRate = _fpsSettings.Good;
				_good.Invoke();
				break;
			case GraphicsQuality.Perfect:
				Application.targetFrameRate = _fpsSettings.Perfect;
				_perfect.Invoke();
				break;
		}
	}

	GraphicsQuality GetRecomendedGraphicsQuality() {
		switch (SystemInfo.deviceType) {
			case DeviceType.Desktop:
			case DeviceType.Console:
				return GraphicsQuality.Perfect;
			case DeviceType.Handheld:
				return GetHandheldGraphicsSetting();
		}

		// Device types other than desktop, console and handheld fall back to Normal.
		return GraphicsQuality.Normal;
	}

	private DeviceFpsSettings GetDeviceFpsSettings() {
		switch (SystemInfo.deviceType) {
			case DeviceType.Handheld:
				return _handheldFpsSettings;
		}

		return _genericFpsSettings;
	}

	private GraphicsQuality GetHandheldGraphicsSetting() {
		return GraphicsQuality.Good;
	}
}
