/*
 * Each time the object is enabled, one axis of its scale snaps to zero and then tweens back to
 * full size over time seconds.
 */
using UnityEngine;

public class TweenScaleIn : MonoBehaviour
{
    public bool horizontal = false;
    public float time = 0.2f;

    public void OnEnable()
    {
        if (horizontal)
        {
            LeanTween.scale(gameObject, new Vector3(0, 1, 1), 0);
            LeanTween.scale(gameObject, Vector3.one, time);
        }
        else
        {
            LeanTween.scale(gameObject, new Vector3(1, 0, 1), 0);
            LeanTween.scale(gameObject, Vector3.one, time);
        }
    }
}
