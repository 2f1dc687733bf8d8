/*
 * Shows a charge reported through SetSkootProgress on two bars, one per input sign. With a nonzero
 * build time, a positive input fills the right bar and a negative input fills the left. Each rise
 * records the fill and its time in the _max and _FillTime fields. A build time of zero sets
 * _drainBars, and Update then eases both bars from those records down to 0.1 over timeToEmptyBars.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerUI : MonoBehaviour
{
    public Image ProgressBarL;
    public Image ProgressBarR;
    [SerializeField] bool _drainBars = true;

    public float timeToEmptyBars = 1f;
    
    [SerializeField] float _barRFillTime;
    [SerializeField] float _maxBarRFill;

    [SerializeField] float _barLFillTime;
    [SerializeField] float _maxBarLFill;
    void Start()
    {
        ProgressBarL.fillAmount = 0;
        ProgressBarR.fillAmount = 0;
    }

    void Update()
    {
        if (_drainBars)
        {
            // The elapsed fraction is clamped to 0.1..1, so a drain starts 10% along the curve and
            // holds at 0.1 once timeToEmptyBars has passed. For example, with timeToEmptyBars at
            // 1, the fraction is 0.5 half a second after the last rise.
            ProgressBarL.fillAmount = LeanTween.easeOutQuint(_maxBarLFill, 0.1f, Mathf.Clamp(((Time.time - _barLFillTime) / timeToEmptyBars), 0.1f, 1));
            ProgressBarR.fillAmount = LeanTween.easeOutQuint(_maxBarRFill, 0.1f, Mathf.Clamp((Time.time - _barRFillTime) / timeToEmptyBars, 0.1f, 1));
            return;
        }

        if (_lastInput > 0)
        {
            ProgressBarL.fillAmount = LeanTween.easeOutQuint(_maxBarLFill, 0.1f, Mathf.Clamp((Time.time - _barLFillTime) / timeToEmptyBars, 0.1f, 1));
        }
        else if (_lastInput < 0)
        {
            ProgressBarR.fillAmount = LeanTween.easeOutQuint(_maxBarRFill, 0.1f, Mathf.Clamp((Time.time - _barRFillTime) / timeToEmptyBars, 0.1f, 1));
        }
    }

    [SerializeField] private int _lastInput = 0;
    public void SetSkootProgress(float skootBuildTime, int lastInput)
    {
        // Colours change only when the input sign changes or the build time is zero. An input of
        // -1 or 1 tints the bar opposite the one it fills.
        if (_lastInput != lastInput || skootBuildTime == 0)
        {
            if (lastInput == -1)
            {
                ProgressBarL.color = Color.white;
                ProgressBarR.color = new Color(0.9f, 0.3f, 0.5f);
            }
            else if (lastInput == 1)
            {
                ProgressBarL.color = new Color(0.9f, 0.3f, 0.5f);
                ProgressBarR.color = Color.white;
            }
            else
            {
                ProgressBarL.color = Color.white;
                ProgressBarR.color = Color.white;
            }
        }
        else if (lastInput == 0)
        {
            ProgressBarL.color = Color.white;
            ProgressBarR.color = Color.white;
        }
        
        _lastInput = lastInput;
        if (skootBuildTime == 0)
        {
            _drainBars = true;
            return;
        }

        if (lastInput > 0.1f)
        {
            // Maps a build time of 0..1 to a fill of 0.1..1. For example, a build time of 0.5
            // gives 0.55.
            float target = LeanTween.easeInOutCubic(0.1f, 1f, skootBuildTime);

            // A falling target eases down from the last recorded peak instead of jumping. It uses
            // the same timeToEmptyBars scale as draining.
            if (target < ProgressBarR.fillAmount)
            {
                
                ProgressBarR.fillAmount = LeanTween.easeOutQuint(_maxBarRFill, target,
                    Mathf.Clamp(((Time.time - _barRFillTime) / (timeToEmptyBars)), 0f, 1));
            }
            else
            {
                ProgressBarR.fillAmount = LeanTween.easeInOutCubic(0.1f, 1f, skootBuildTime);
                _barRFillTime = Time.time;
                _maxBarRFill = ProgressBarR.fillAmount;
            }

            _drainBars = false;
        }
        else if (lastInput < -0.1f)
        {
            float target = LeanTween.easeInOutCubic(0.1f, 1f, skootBuildTime);

            if (target < ProgressBarL.fillAmount)
            {
                ProgressBarL.fillAmount = LeanTween.easeOutQuint(_maxBarLFill, target,
                    Mathf.Clamp(((Time.time - _barLFillTime) / (timeToEmptyBars)), 0f, 1));
            }
            else
            {
                ProgressBarL.fillAmount = LeanTween.easeInOutCubic(0.1f, 1f, skootBuildTime);
                _barLFillTime = Time.time;
                _maxBarLFill = ProgressBarL.fillAmount;
            }
            _drainBars = false;
        }
    }
}
