/*
 * Loads the scene named by sceneName as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Startup : MonoBehaviour
{
    [SerializeField] string sceneName;

    void Start () {
        SceneManager.LoadScene (sceneName);          
    }

}
