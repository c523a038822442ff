/*
 * About once per second of real time, writes the frames counted in that window as fps into one UI
 * text. It also writes the DarkRift client's latest round-trip time, scaled by 1000 to
 * milliseconds, into another.
 */
using UnityEngine;
using UnityEngine.UI;

public class Diagnostics : MonoSingleton<Diagnostics>
{
    private bool showFPS;
    private bool showPing;

    [SerializeField]
    private Text fpsAsset;
    [SerializeField]
    private Text pingAsset;

    private float lastTimestamp;

    private int frame = 0;

    private void Awake()
    {
        this.lastTimestamp = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        if (Time.realtimeSinceStartup >= lastTimestamp + 1f) {
            UpdateFPS();
            UpdatePing();
            lastTimestamp = Time.realtimeSinceStartup;
            // Restarting the count makes each reading cover one window's frames.
            this.frame = 0;
        }
        this.frame++;
    }

    private void UpdateFPS() {
        fpsAsset.text = this.frame.ToString() + " fps";
    }

    private void UpdatePing() {
        pingAsset.text = (DarkRift.Client.Unity.UnityClient.Instance.Client.RoundTripTime.LatestRtt * 1000.0f).ToString() + " ms";
    }
}
