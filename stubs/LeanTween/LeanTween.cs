// Stand-in for the LeanTween package: scale tweens, run in the frame loop by a behaviour of its own, and the ease
// functions the scripts call for values.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scale tweens sit in one static list fed by scale, which first creates a hidden runner; its
/// Update counts down each delay, takes the start scale on the first due frame, eases toward the
/// target, and drops tweens that finish or lose their target.
/// </summary>
public enum LeanTweenType { punch, easeInBack }

public class LTDescr
{
    internal GameObject target;
    internal Vector3 from, to;
    internal float time, delay, passed;
    internal LeanTweenType ease;
    internal bool begun;
    public int id;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> _tweens = new();
    static LeanTween _runner;
    static int _lastId;

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        if (!_runner)
            _runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
        var tween = new LTDescr { id = ++_lastId, target = gameObject, to = to, time = time };
        _tweens.Add(tween);
        return tween;
    }

    public static void cancel(int uniqueId) => _tweens.RemoveAll(t => t.id == uniqueId);

    public static void reset() => _tweens.Clear();

    public static float easeOutQuint(float start, float end, float val) => start + (end - start) * (1 - Mathf.Pow(1 - val, 5));

    public static float easeInOutCubic(float start, float end, float val) =>
        start + (end - start) * (val < 0.5f ? 4 * val * val * val : 1 - Mathf.Pow(2 - 2 * val, 3) / 2);

    public static float easeInOutSine(float start, float end, float val) => start + (end - start) * (1 - Mathf.Cos(Mathf.PI * val)) / 2;

    void Update()
    {
        foreach (var tween in _tweens.ToArray())
        {
            if (!tween.target)
                _tweens.Remove(tween);
            if (!tween.target || (tween.delay -= Time.deltaTime) > 0)
                continue;
            if (!tween.begun)
                (tween.begun, tween.from) = (true, tween.target.transform.localScale);
            tween.passed += Time.deltaTime;
            float k = Mathf.Clamp01(tween.passed / tween.time);
            // punch swells toward the target and rings down to the start; easeInBack pulls back, then ends on the target.
            float amount = tween.ease == LeanTweenType.punch ? Mathf.Sin(k * Mathf.PI * 3) * (1 - k) : k * k * (2.70158f * k - 1.70158f);
            tween.target.transform.localScale = tween.from + (tween.to - tween.from) * amount;
            if (k >= 1)
                _tweens.Remove(tween);
        }
    }
}
