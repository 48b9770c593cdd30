using UnityEngine;

/// <summary>
/// Shows the depth clip on this object's Renderer and plays it with its sound on this object's
/// AudioSource.
/// </summary>
public class holoflixMesh : MonoBehaviour
{
    public bool playingMovie;

    private MovieTexture movie;
    private Renderer movieRenderer;
    private AudioSource movieAudio;

    void Awake()
    {
        movieRenderer = GetComponent<Renderer>();
        movieAudio = GetComponent<AudioSource>();
        movie = (MovieTexture)movieRenderer.material.mainTexture;
    }

    public void changeMovie(MovieTexture newMovie)
    {
        movie = newMovie;
        movieRenderer.material.mainTexture = movie;
    }

    /// <summary>
    /// Meant to be bound to the play/pause button: picture and sound play or pause together.
    /// </summary>
    public void playPause()
    {
        playingMovie = !playingMovie;
        if (playingMovie)
        {
            movie.Play();
            movieAudio.Play();
        }
        else
        {
            movie.Pause();
            movieAudio.Pause();
        }
    }
}
