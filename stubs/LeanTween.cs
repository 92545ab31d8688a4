// Stand-in for the LeanTween package: scale tweens run on the engine stand-in's frames.
using UnityEngine;

public static class LeanTween
{
    /// <summary>Sets the scale at once when time is 0; otherwise moves it evenly from where it is
    /// to `to` over `time` seconds, ending exactly at `to`.</summary>
    public static void scale(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        if (time <= 0)
        {
            t.localScale = to;
            return;
        }
        Vector3 from = t.localScale;
        float passed = 0;
        Host.tweens.Add(() =>
        {
            if (!gameObject) return false;
            passed += Time.deltaTime;
            bool done = passed >= time - 1e-4f;
            t.localScale = done ? to : from + (to - from) * (passed / time);
            return !done;
        });
    }
}
