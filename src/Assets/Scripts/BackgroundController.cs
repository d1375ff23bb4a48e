using UnityEngine;

public class BackgroundController : MonoBehaviour
{
    public GameObject backgroundPrefab; // The background game object to instantiate
    public Transform backgroundParent;  // The parent transform for instantiated objects

    private GameObject currentBackground; // The currently active background
    // Start is called before the first frame update
    void Start()
    {
        // Instantiate the initial background
        currentBackground = Instantiate(backgroundPrefab, Vector3.zero, Quaternion.identity, backgroundParent);
        currentBackground.transform.localPosition = new Vector3(60, 0, 0);
        currentBackground.transform.localScale = new Vector3(6f, 6f, 6f);
    }

    // Update is called once per frame
    void Update()
    {
        if (currentBackground.transform.localPosition.x < 60)
        {
            GameObject newBackground = Instantiate(backgroundPrefab, Vector3.zero, Quaternion.identity, backgroundParent);
            newBackground.transform.localPosition = new Vector3(221, 0, 0);
            newBackground.transform.localScale = new Vector3(6f, 6f, 6f);
            currentBackground = newBackground;
        }
    }
}
