/*
 * Declares a three-step device power enum and two interfaces: a sleep callback, and a quality hook
 * that receives the power level on setup and on scene load.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityStandardAssets.Water;

public enum DevicePowerLevel
{
    Low,
    Middle,
    High,
}

public interface IPlayerSleepListener
{
    void OnSleep();
}

public interface IQualityChange
{
    void SetupQualityLevel(DevicePowerLevel powerLevel);
    void OnLoadScene(DevicePowerLevel currentPowerLevel);
}
