using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayVideo : MonoBehaviour 
{

    [SerializeField]
    private GameObject holoFlixObject;

    private AudioSource holoFlixAudio;
    private Renderer holoFlixRenderer;
    private MovieTexture holoFlixMovie;
    private holoflixMesh depthMovieScript;

    private bool loadingMovie;

    public static PlayVideo Instance { get; private set; }

    //sets up references to components. 
    void Awake () 
	{
        holoFlixRenderer = holoFlixObject.GetComponent<Renderer>();
        holoFlixAudio = holoFlixObject.GetComponent<AudioSource>();
        // The cast throws if the material's main texture is not a MovieTexture.
        holoFlixMovie = (MovieTexture)holoFlixRenderer.material.mainTexture;
        depthMovieScript = GameObject.Find("DepthMovie").GetComponent<holoflixMesh>();
        // Instance holds whichever PlayVideo ran Awake last.
        Instance = this;
    }

    /// <summary>
    /// lets us know what to load. We'll know based on the string path given
    /// to us from the main menu 
    /// </summary>
    /// <param name="filePath"></param>
    public void SendFilePathForLoading(string filePath)
    {
        // A path sent while a load is still running is dropped, not queued.
        if (!loadingMovie)
        {
            StartCoroutine(LoadVideo(filePath)); 
        }
    }

    /// <summary>
    /// loads a video file from the path given to us from the main menu
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    IEnumerator LoadVideo(string filePath)
    {
        loadingMovie = true;
        holoFlixMovie.Stop();
        holoFlixAudio.Stop();

        Debug.Log(filePath); // prints the file path 

        // WWW takes a URL, so the local path gets the file scheme prefix.
        string fileLoadingPath = "file://" + filePath;
        WWW www = new WWW(fileLoadingPath);
        Debug.Log("LOADING " + fileLoadingPath);
        
        yield return www; // wait for www to finish loading 

        while (!www.isDone)
        {
            yield return null;
        }
        Debug.Log("Done loading");

        MovieTexture movieTex = www.GetMovieTexture();
        // Sound is read as Ogg Vorbis, as a 2D clip, streamed rather than fully decoded first.
        AudioClip movieAudio = www.GetAudioClip(false, true, AudioType.OGGVORBIS);

        holoFlixRenderer.material.mainTexture = movieTex;
        holoFlixMovie = movieTex;
        holoFlixAudio.clip = movieAudio;
        // The depth view gets the same texture so colour and depth stay on one clip.
        depthMovieScript.changeMovie(movieTex);

        // if movie was playing before new video loaded then auto play
        if (depthMovieScript.playingMovie)
        {
            movieTex.Play();
            holoFlixAudio.Play();
        }

        // Cleared only when the load reaches this point, which re-enables new requests.
        loadingMovie = false; 
    }



}
