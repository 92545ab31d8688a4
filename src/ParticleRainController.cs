/*
 * Plays this object's own ParticleSystem each time the object is enabled while isActive is set.
 */
using UnityEngine;

public class ParticleRainController : MonoBehaviour
{
    public bool ground;
    public ParticleSystem particle;
    public bool isActive;

    void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }
    private void OnEnable()
    {
        if (isActive)
            particle.Play();
    }
}
