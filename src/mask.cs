/*
 * Fades its Image in from transparent and then hides its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class mask : MonoBehaviour
{
    public float Maxtime = 1.5f;
    public float realTime;
    public Image bg;
    // Use this for initialization
    void Start ()
    {
        bg = gameObject.GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        realTime += Time.deltaTime;
        // With Maxtime 1.5, alpha rises to 1 over the first second and stays opaque until 1.5
        // seconds, when the object deactivates. Resetting realTime first makes the next activation
        // fade in again from transparent.
        if (realTime >= Maxtime)
        {
            realTime = 0;
            gameObject.SetActive(false);
        }
        float r = bg.color.r;
        float g = bg.color.g;
        float b = bg.color.b;
        float a = Mathf.Min(realTime, 1.0f);
        bg.color = new Color(r, g, b, a);
        

    }
}
