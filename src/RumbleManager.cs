/*
 * Drives controller vibration for the first Rewired player. ShakeController multiplies the given
 * intensity and duration by the two serialized multipliers. It sends the result to the first two
 * motors of every joystick that supports vibration. It does nothing when the saved camera mode is
 * manual or rumble is not "on". Disabling the component stops all vibration.
 */
using UnityEngine;
using Rewired;

public class RumbleManager : MonoBehaviour
{
    private Rewired.Player _player;

    [SerializeField] float intensityMultiplier = 1f;
    [SerializeField] float durationMultiplier = 1f;
    void Start()
    {
        // Start must run before ShakeController or StopAll, because both of them read _player.
        _player = ReInput.players.GetPlayer(0);
    }

    void OnDisable()
    {
        StopAll();
    }

    public void ShakeController(float intensity, float duration)
    {        
        if (SaveDataManager.Instance.playerSettings.cameraMode == "manual")
            return;

        if (SaveDataManager.Instance.playerSettings.controllerRumble != "on")
            return;

        foreach (Rewired.Joystick joy in _player.controllers.Joysticks)
        {
            if (!joy.supportsVibration)
                continue;

            if (joy.vibrationMotorCount > 0)
            {
                joy.SetVibration(0, intensity * intensityMultiplier, duration * durationMultiplier);
            }

            if (joy.vibrationMotorCount > 1)
            {
                joy.SetVibration(1, intensity * intensityMultiplier, duration * durationMultiplier);
            }
        }
    }

    public void StopAll()
    {
        _player.StopVibration();
    }
}
