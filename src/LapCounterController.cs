/*
 * Pops up a lap number for three seconds. ShowLaps fills in the text, punches the panel's scale
 * and schedules Hide.
 */
using Tiger.Util;
using TMPro;
using UnityEngine;

public class LapCounterController : MonoBehaviour
{
    public GameObject counterPanel;
    public TextMeshProUGUI laps;

    // Start is called before the first frame update
    void Start()
    {
        Hide();
    }

    private void Hide()
    {
        counterPanel.SetActive(false);
    }

    public void ShowLaps(int lap)
    {
        counterPanel.SetActive(true);
        laps.text = lap.ToString();
        LeanTween.scale(counterPanel, Constants.V3.one * 1.5f, 0.75f).setEase(LeanTweenType.punch);
        
        // Each call schedules its own Hide, so a panel shown twice within three seconds still
        // hides three seconds after the first call.
        Invoke(nameof(Hide), 3f);
    }
}
