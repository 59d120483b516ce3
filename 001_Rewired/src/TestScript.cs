using UnityEngine;
using UnityEngine.SceneManagement;

public class TestScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The scene loads in the background but stays inactive until allowSceneActivation is set
        // to true.
        SceneManager.LoadSceneAsync("MainMenuScene").allowSceneActivation = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
