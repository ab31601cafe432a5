/*
 * Plays sound effects on aud, swapping in each requested clip, and starts or stops the background
 * source bg through a static instance.
 */
using UnityEngine;
using UnityEngine.UI;
public class audiocontroller : MonoBehaviour
{
    public AudioSource aud;
    public AudioSource bg;
    private static audiocontroller _instance;
    public static audiocontroller Instance
    {
        get
        {
            return _instance;
        }
    }
    void Start()
    {
        // Instance stays null until this Start has run.
        _instance = this;
    }

    public void Playmusic(AudioClip clips)
    {
        aud.clip = clips;
        aud.Play();
    }

    public void Mute()
    {
        bg.Stop();
    }

    public void Play()
    {
        bg.Play();
    }
}
