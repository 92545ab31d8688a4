using Cinemachine;
using UnityEngine;

/// <summary>
/// Sits on the Cinemachine virtual camera. ShakeCamera raises the camera's noise to intensity and
/// Update sets it back to 0 once the time has run out.
/// </summary>
public class CinemachineCameraShaker : MonoBehaviour
{
    public float intensity;

    private CinemachineBasicMultiChannelPerlin noise;
    private float timeLeft;

    public void ShakeCamera(float time)
    {
        noise.m_AmplitudeGain = intensity;
        timeLeft = time;
    }

    void Awake()
    {
        noise = GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
    }

    void Update()
    {
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
            {
                noise.m_AmplitudeGain = 0;
            }
        }
    }
}
