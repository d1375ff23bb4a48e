/*
 * On scene start, shows the saved-game message when GameManager reports a checkpoint. It then
 * writes the three upgrade counts from GameManager into their labels as "x" plus the count, so a
 * count of 2 shows as "x2".
 */
using TMPro;
using UnityEngine;

public class UITextController : MonoBehaviour
{
    public TextMeshProUGUI chronoSurgeText;
    public TextMeshProUGUI chronoDriftText;
    public TextMeshProUGUI chronoFreezeText;
    int[] currentUpgrades;
    // Start is called before the first frame update
    void Start()
    {
        if(GameManager.instance != null && GameManager.instance.isCheckpoint())
        {
            StartCoroutine(GameManager.instance.ShowGameSavedMessage());
        }

         if (GameManager.instance == null)
        {
            Debug.LogError("GameManager instance is null!");
            return;
        }

        currentUpgrades = GameManager.instance.GetUpgrades();

        // Indexes 0, 1 and 2 map to surge, drift and freeze, the same order UpgradeController
        // passes to SetUpgrade.
        if (currentUpgrades != null && currentUpgrades.Length >= 3)
        {
            chronoSurgeText.text = "x" + currentUpgrades[0].ToString();
            chronoDriftText.text = "x" + currentUpgrades[1].ToString();
            chronoFreezeText.text = "x" + currentUpgrades[2].ToString();
        }
        else
        {
            Debug.LogError("Upgrades array is null or not properly initialized!");
        }
    }
}
