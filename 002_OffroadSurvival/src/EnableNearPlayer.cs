/*
 * Switches every particle system under this object on when the player is near and off when far
 * away, or when the player is home and the home switch is set. OnEnable collects the systems once
 * and starts a polling loop that compares distances each period.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OffroadSurvival;

public class EnableNearPlayer : MonoBehaviour
{
    [SerializeField]
    private bool offByHome;

    [SerializeField]
    private float checkPeriodSec;

    [SerializeField]
    private float appearDistance;

    private ParticleSystem[] particleSystems;

    private void OnEnable()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        // With no particle systems there is nothing to toggle, so the loop is never started; it is
        // started by name, so renaming the method breaks this call.
        if (particleSystems.Length > 0)
        {
            StartCoroutine("NearPlayerChecker");
        }
    }

    private IEnumerator NearPlayerChecker()
    {
        while (true)
        {
            yield return new WaitForSeconds(checkPeriodSec);

            Transform playerTransform = LevelManager.Instance.CurrentLevel.PlayerTransform;
            PlayerControl playerControl = LevelManager.Instance.CurrentPlayer;
            float curDistance = Vector3.Distance(transform.position, playerTransform.position);
            // The test is inclusive: with appearDistance 50 a player exactly 50 units away stops
            // the effects.
            if (curDistance >= appearDistance || (playerControl.IsHome && offByHome))
            {
                foreach (ParticleSystem system in particleSystems)
                {
                    system.Stop();
                }
            }
            else
            {
                foreach (ParticleSystem system in particleSystems)
                {
                    system.Play();
                }
            }
        }
    }
}
