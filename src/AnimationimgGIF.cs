using UnityEngine;
using UnityEngine.UI;

public class AnimationimgGIF : MonoBehaviour
{

    // The array that contains the sprite GIFs
    public Sprite[] animatedimages;
    // Speed to play the GIF
    public float Speed = 10f;
    // The main image component in the canvas where to show the GIFs
    public Image animateImageObj;
    public GameObject Loader;
    // Use this for initialization
    void Start()
    {

        // Show the first frame when the script is loaded
        animateImageObj.sprite = animatedimages[0];

    }

    // Update is called once per frame
    void Update()
    {
        // Frame index grows with time, so at Speed 10 each sprite shows for a tenth of a second;
        // the modulo wraps it back to the first frame.
        animateImageObj.sprite = animatedimages[(int)(Time.time * Speed) % animatedimages.Length];
    }
}
