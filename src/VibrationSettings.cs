/*
 * Turns a sound name into a vibration code and a delay, picked per device family, and plays it
 * through VibrationManager once the delay ends. PlayVibrationForSound reads SystemInfo.deviceModel
 * on every call and sorts it into LG, SAMSUNG or OTHER. It then picks a (delay, code) pair from
 * one of two tables and starts ExecuteAfterTime as a coroutine. That coroutine waits and passes
 * the code to VibrationManager.INSTANCE. The coroutine runs on this component, so its GameObject
 * must be active when a sound is played.
 */
using Assets.Scripts.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VibrationSettings : MonoBehaviour
{
    private enum DeviceType
    {
        LG, SAMSUNG, OTHER
    }
    public void PlayVibrationForSound(string name)
    {
        // Upper-casing makes the match case-insensitive: a model such as "lge nexus" becomes "LGE
        // NEXUS", which contains "LG".
        string deviceName = SystemInfo.deviceModel.ToUpper();
        DeviceType deviceType = DeviceType.OTHER;
        if (deviceName.Contains("LG"))
        {
            deviceType = DeviceType.LG;
        }
        // This check runs after the LG check, so a model string that contains both "LG" and
        // "SAMSUNG" is treated as SAMSUNG.
        if (deviceName.Contains("SAMSUNG"))
        {
            deviceType = DeviceType.SAMSUNG;
        }
        switch (deviceType)
        {
            case DeviceType.LG:
                {
                    // Lower-casing lets "Button" or "BUTTON" match "button". A name not listed
                    // here starts no coroutine, so nothing vibrates. A null name throws at
                    // ToLower.
                    switch (name.ToLower())
                    {
                        case "button":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 20));
                                break;
                            }
                        case "cube":
                            {
                                // Only this entry in the LG table has a delay: code 18 plays 0.3
                                // seconds after the call.
                                StartCoroutine(ExecuteAfterTime(0.3f, 18));
                                break;
                            }
                        case "open":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 20));
                                break;
                            }
                        case "trophycompleted":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 77));
                                break;
                            }
                        case "trophypart":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 23));
                                break;
                            }
                        case "rock":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 18));
                                break;
                            }
                        case "rock1":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 18));
                                break;
                            }
                        case "rock2":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 18));
                                break;
                            }
                    }
                    break;
                }
            // SAMSUNG and OTHER share this one table, so splitting them means giving SAMSUNG its
            // own case block.
            case DeviceType.SAMSUNG:
            case DeviceType.OTHER:
                {
                    switch (name.ToLower())
                    {
                        case "button":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 25));
                                break;
                            }
                        case "cube":
                            {
                                // In this table the cube delay is 0.1 seconds and the code is 26,
                                // against 0.3 seconds and 18 on LG.
                                StartCoroutine(ExecuteAfterTime(0.1f, 26));
                                break;
                            }
                        case "open":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 20));
                                break;
                            }
                        case "trophycompleted":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 79));
                                break;
                            }
                        case "trophypart":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 41));
                                break;
                            }
                        case "rock":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 26));
                                break;
                            }
                        case "rock1":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 26));
                                break;
                            }
                        case "rock2":
                            {
                                StartCoroutine(ExecuteAfterTime(0f, 26));
                                break;
                            }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so while Time.timeScale is 0 the vibration is held back
    /// indefinitely.
    /// </summary>
    private IEnumerator ExecuteAfterTime(float time, int vibrationType)
    {
        yield return new WaitForSeconds(time);
        // VibrationManager.INSTANCE must be set by the time the wait ends, not just when
        // PlayVibrationForSound is called.
        VibrationManager.INSTANCE.PlayVibration(vibrationType);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
