using UnityEngine;

/// <summary>
/// The main page's side menu: playanimation shows the panel and plays its slide-in animation.
/// </summary>
public class SideMenuPanel : MonoBehaviour
{
    public GameObject panel;

    public void playanimation()
    {
        panel.SetActive(true);
        panel.GetComponent<Animation>().Play();
    }
}
