// Stand-in for the Cinemachine package: a virtual camera whose noise stage keeps its amplitude.
// Nothing is drawn.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        readonly CinemachineBasicMultiChannelPerlin noise = new CinemachineBasicMultiChannelPerlin();

        public T GetCinemachineComponent<T>() where T : class => noise as T;
    }

    public class CinemachineBasicMultiChannelPerlin
    {
        public float m_AmplitudeGain;
    }
}
