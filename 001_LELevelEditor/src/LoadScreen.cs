using UnityEngine;

public class LoadScreen : MonoBehaviour
{
    float loadTime = 0f;

    // Update is called once per frame
    void Update()
    {
        // Hides on the first frame after elapsed time exceeds LevelHandler.LoadTime.
        if (loadTime> LevelHandler.LoadTime)
        {
            this.gameObject.SetActive(false);
            LevelHandler.sceneLoaded = true;
        }

        loadTime += 1 * Time.deltaTime;
    }
}
