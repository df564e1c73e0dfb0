/*
 * Fades a full-screen black Image in, then loads the first room after Play or quits the
 * application after Quit. A fadeTime of -1 means idle; either button sets it to 0. Update then
 * raises it by 1.5 per second and uses it as the alpha, so the fade lasts about two-thirds of a
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenManager : MonoBehaviour {

    public Image Fader;

    private bool play;
    private float fadeTime;

    public AudioSource MenuMusic;

    void Start () {

        Fader.gameObject.SetActive(false);
        fadeTime = -1f;
        Fader.color = new Color(0, 0, 0, 0);
	}

    public void Play() {
        play = true;
        fadeTime = 0.0f;
    }

    public void Quit() {
        play = false;
        fadeTime = 0.0f;
    }

    void Update () {


        if (fadeTime >= 0) {
            Fader.gameObject.SetActive(true);

            fadeTime += Time.deltaTime * 1.5f;

            Fader.color = new Color(0, 0, 0, fadeTime);

            if (fadeTime >= 1f) {

                if (play) {
                    Application.LoadLevel("Room_001");
                } else {
                    Application.Quit();
                }
            }
        }
        
    }
}
