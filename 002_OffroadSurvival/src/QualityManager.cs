/*
 * Sets graphics quality once from device memory and adjusts each newly loaded scene to match.
 * Start sorts the device into Low, Middle or High. It sets the texture resolution limit and then
 * listens for scene loads. On each load it sets the main camera's far plane and, when the scene
 * uses fog, the fog distances. An optional listener is told of the level at setup and on every
 * scene load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

public class QualityManager : Singleton<QualityManager> {
    private DevicePowerLevel powerLevel;
    /// <summary>
    /// Never assigned or used in this class.
    /// </summary>
    private System.Action<DevicePowerLevel> onSceneLoaded;

    private IQualityChange qualityListener;

    public DevicePowerLevel DeviceLevel
    {
        get
        {
            return powerLevel;
        }
    }

    public bool OpenGLES3Support
    {
        get
        {
            return SystemInfo.graphicsDeviceType != GraphicsDeviceType.OpenGLES2;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Debug.Log("Quality manager awake");
    }

    private void Start()
    {
        int memoryMB = GetSystemMemorySize();
        // The thresholds are in megabytes and strict: 2048 MB is High, 1536 MB is Middle, and
        // exactly 1024 or 1600 falls to the lower level.
        if (memoryMB > 1600)
        {
            this.powerLevel = DevicePowerLevel.High;
            SetupHighLevel();
        }
        else if (memoryMB > 1024)
        {
            this.powerLevel = DevicePowerLevel.Middle;
            SetupMiddleLevel();
        }
        else 
        {
            this.powerLevel = DevicePowerLevel.Low;
            SetupLowLevel();
        }
        // Subscribed only here, so scenes loaded before Start get no adjustment.
        SceneManager.sceneLoaded += OnSceneLoaded;
        Debug.Log("Current device level: " + this.powerLevel);
    }

    public void SetQualityListener(IQualityChange qualityChangeListener)
    {
        // Only one listener is kept; each call replaces the previous one.
        qualityListener = qualityChangeListener;
    }

    private int GetSystemMemorySize()
    {
        return SystemInfo.systemMemorySize;
    }

    private void SetupLowLevel()
    {
        // A limit of 2 drops the top two mipmap levels, so textures render at a quarter of their
        // resolution.
        QualitySettings.masterTextureLimit = 2;            
        if (qualityListener != null)
        {
            qualityListener.SetupQualityLevel(DevicePowerLevel.Low);
        }
    }

    private void SetupMiddleLevel()
    {
        // A limit of 1 renders textures at half their resolution.
        QualitySettings.masterTextureLimit = 1;
        if (qualityListener != null)
        {
            qualityListener.SetupQualityLevel(DevicePowerLevel.Middle);
        }
    }

    private void SetupHighLevel()
    {
        // Full texture resolution.
        QualitySettings.masterTextureLimit = 0;
        if (qualityListener != null)
        {
            qualityListener.SetupQualityLevel(DevicePowerLevel.High);
        }
    }

    private void OnSceneLoaded(Scene newScene, LoadSceneMode loadMode)
    {
        if (powerLevel == DevicePowerLevel.Low)
        {
            // Closer far planes on weaker devices cut draw distance: 60, 80 and 100 units for Low,
            // Middle and High.
            Camera.main.farClipPlane = 60;
        }
        else if (powerLevel == DevicePowerLevel.Middle)
        {
            Camera.main.farClipPlane = 80;
        }
        else if (powerLevel == DevicePowerLevel.High)
        {
            Camera.main.farClipPlane = 100;
        }

        // Fog distances are only changed when the scene has fog turned on. They stay inside the
        // far plane, for example 35 to 55 with a far plane of 60 on Low, so geometry fades before
        // it is clipped.
        if (RenderSettings.fog)
        {
            if (powerLevel == DevicePowerLevel.Low)
            {
                RenderSettings.fogStartDistance = 35;
                RenderSettings.fogEndDistance = 55;
            }
            else if (powerLevel == DevicePowerLevel.Middle)
            {
                RenderSettings.fogStartDistance = 55;
                RenderSettings.fogEndDistance = 75;
            }
            else if (powerLevel == DevicePowerLevel.High)
            {
                RenderSettings.fogStartDistance = 65;
                RenderSettings.fogEndDistance = 95;
            }
        }

        if (qualityListener != null)
        {
            qualityListener.OnLoadScene(powerLevel);
        }
    }
}
