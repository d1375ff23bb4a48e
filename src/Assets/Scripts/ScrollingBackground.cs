using UnityEngine;

public class ScrollingBackground : MonoBehaviour
{
    public float scrollSpeed = 4; // Speed of scrolling
    private float backgroundWidth;
    private Vector3 startPos;
    private SpriteRenderer spriteRenderer;

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        startPos = transform.position;
        backgroundWidth = spriteRenderer.bounds.size.x; // Width of one background sprite
    }

    // Update is called once per frame
    void Update()
    {
        // Move background left
        transform.position += Vector3.left * scrollSpeed * Time.deltaTime;

        // If background moves off-screen, destroy it
        if (transform.localPosition.x <= -150)
        {
            Destroy(gameObject);
            return;
        }
    }
}
