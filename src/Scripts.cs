/*
 * MonoBehaviour whose Start and Update do nothing.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class Scripts : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}
