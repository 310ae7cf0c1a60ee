using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spins the attached UI element about z at a frame-rate-independent speed.
/// </summary>
public class rotatetotate : MonoBehaviour
{
    public float rotateSpeed = 200f;

    private RectTransform rectComponent;
    private Image imageComp;
    private bool up;

    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();
    }

    void Update()
    {
        // rotate the game object that this script is attached to by rotateAmount in the z axis
        // and do it independantly of any fluctuations in frame rate using deltaTime
        float rotateAmount = rotateSpeed * Time.deltaTime;
        // rotateSpeed is in degrees per second; at 200 and 60 fps each frame turns about 3.33
        // degrees.
        rectComponent.Rotate(0f, 0f, rotateAmount);
    }

}
