/*
 * Plays the pop-up clip on this object's Animation component when touched.
 */
using UnityEngine;

public class Button_animation : MonoBehaviour
{
    public void button_touch()
    {
        GetComponent<Animation>().Play("POP UP Button Animation");
    }
}
