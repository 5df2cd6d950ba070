// Stand-in for the iTween plug-in: tweens localScale over the given time on the engine's frames.
using System;
using UnityEngine;

public static class iTween
{
    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Vector3 from = target.transform.localScale;
        Tween(target, time, k => Vector3.Lerp(from, scale, k));
    }

    /// <summary>Swells by amount and settles back to the starting scale.</summary>
    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        Vector3 from = target.transform.localScale;
        Tween(target, time, k => from + amount * (float)Math.Sin(Math.PI * k) * (1 - k));
    }

    static void Tween(GameObject target, float time, Func<float, Vector3> at)
    {
        float elapsed = 0;
        Engine.tweens.Add(() =>
        {
            if (target == null) return false;
            elapsed += Time.deltaTime;
            float k = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
            target.transform.localScale = at(k);
            return k < 1;
        });
    }
}
