/*
 * Drives one upgrade button. Pointer enter and exit animate its scale up or back over a tenth of a
 * second, with optional hover and click sounds. The three upgrade methods record an upgrade in
 * GameManager by index (0 surge, 1 drift, 2 freeze) and then call ConversationScript's cleanup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UpgradeController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private Button myButton;
    private Vector3 originalScale;
    public float hoverScale = 1.03f; // Slightly larger on hover
    public float scaleSpeed = 0.2f; // Smooth transition

    public AudioClip hoverSound;
    public AudioClip clickSound;
    private ConversationScript conversationScript;

    void Start()
    {
        myButton = GetComponent<Button>();
        conversationScript = FindObjectOfType<ConversationScript>();
        if(conversationScript == null)
        {
            Debug.LogError("ConversationScript instance not found!");
        }
        // The scale is captured once at start, so hover and exit targets stay relative to it even
        // when an animation is interrupted.
        originalScale = myButton.transform.localScale;
    }

     public void upgradeTimeSurge()
    {
        GameManager.instance.SetUpgrade(0);
        conversationScript.upgradeCleanup();
    }

    public void upgradeTimeDrift()
    {
        GameManager.instance.SetUpgrade(1);
        conversationScript.upgradeCleanup();
    }

    public void upgradeTimeFreeze()
    {
        GameManager.instance.SetUpgrade(2);
        conversationScript.upgradeCleanup();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (myButton.interactable) // Only scale if the button is clickable
        {
            // Stopping any running scale coroutine first keeps the enter and exit animations from
            // both writing localScale.
            StopAllCoroutines();
            StartCoroutine(ScaleButton(hoverScale));
            if (hoverSound != null) 
            {
                AudioManager.Instance.PlaySoundEffect(hoverSound);
            } 
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickSound != null)
        {
            AudioManager.Instance.PlaySoundEffect(clickSound);
        }
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        StopAllCoroutines();
        StartCoroutine(ScaleButton(1f)); // Scale back to normal
    }

    private IEnumerator ScaleButton(float targetScale)
    {
        Vector3 target = originalScale * targetScale;
        float time = 0f;
        float duration = 0.1f; // Adjust speed of scaling

        // Starting from the current scale rather than originalScale lets an interrupted animation
        // continue smoothly. For example, with hoverScale 1.03 and an original scale of 1, leaving
        // at 1.015 lerps from 1.015 down to 1.
        Vector3 initialScale = myButton.transform.localScale;

        // On the last frame time / duration can exceed 1. Vector3.Lerp clamps it, and the
        // assignment after the loop lands exactly on the target.
        while (time < duration)
        {
            time += Time.deltaTime;
            myButton.transform.localScale = Vector3.Lerp(initialScale, target, time / duration);
            yield return null;
        }

        myButton.transform.localScale = target; // Ensure final scale snaps exactly
    }
}
