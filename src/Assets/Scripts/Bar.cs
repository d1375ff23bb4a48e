/*
 * Drives a UI Slider as a fill bar; SetMaxFill sets the maximum and fills it completely.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoBehaviour
{
    public Slider slider;

    public void SetMaxFill(float fill)
    {
        slider.maxValue = fill;
        slider.value = fill;
    }

    public void SetFill(float fill)
    {
        slider.value = fill;
    }
}
