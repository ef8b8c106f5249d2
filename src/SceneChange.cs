/*
 * Loads the scene at build index 1 as soon as any key is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChange : MonoBehaviour
{
    bool loading;

    void Update()
    {
        if (!loading && Input.anyKey)
        {
            SceneManager.LoadScene(1);
            // Stops the load from being requested again on later frames.
            loading = true;
        }
    }
}
