/*
 * Hides this object and sets LevelHandler.sceneLoaded once accumulated frame time exceeds
 * LevelHandler.LoadTime.
 */
using UnityEngine;

public class LoadScreen : MonoBehaviour
{
    float elapsedTime = 0f;

    // Update is called once per frame
    void Update()
    {
        if (elapsedTime> LevelHandler.LoadTime)
        {
            this.gameObject.SetActive(false);
            LevelHandler.sceneLoaded = true;
        }

        elapsedTime += 1 * Time.deltaTime;
    }
}
