/*
 * Plays the intro movie with its sound track. It goes straight to the main menu instead when the
 * Intro Video preference reads 0.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class VideoController : MonoBehaviour
{
    private MovieTexture movie;
    private float time;
    private void Start()
    {
        // Default preferences are created first so that the Intro Video read has stored values
        // behind it.
        if (!UserPrefs.Exists())
        {
            UserPrefs.InitDefaultPrefs();
        }

        if (UserPrefs.GetInt("Intro Video", 0) == 0)
        {
            SceneLoader.LoadScene("mainmenu");
        }
        else
        {
            movie = renderer.material.mainTexture as MovieTexture;
            audio.clip = movie.audioClip;
            movie.Play();
            audio.Play();
            time = 0;
        }
    }
    private void Update()
    {
        if (UserPrefs.GetInt("Intro Video", 0) == 1)
        {
            time += Time.deltaTime;
            // Holding any key, or reaching the movie's duration, stops playback and loads the main
            // menu.
            if (Input.anyKey || time >= movie.duration)
            {
                movie.Stop();
                audio.Stop();
                SceneLoader.LoadScene("mainmenu");
            }
        }

    }
}
