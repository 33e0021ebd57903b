/*
 * Plays sound clips through a pool of AudioSource objects. Start creates poolSize inactive
 * children. PlayClip takes a free one, places it, and plays the clip chosen by index from sounds.
 * A coroutine deactivates the object after the clip's length so it can be reused. Awake stores the
 * component in a static field that other scripts use to reach it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    List<GameObject> audioPool = new List<GameObject>();

    [SerializeField] int poolSize;

    [System.Serializable]
    public class Sound
    {
        public string name;
        public AudioClip clip;
    }

    public Sound[] sounds;
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        for (int i = 0; i < poolSize; i++)
        {
            GameObject tmp = new GameObject("Clip", typeof(AudioSource));
            tmp.transform.SetParent(transform);
            tmp.SetActive(false);
            audioPool.Add(tmp);
        }
    }

    /// <summary>
    /// Inactive means free. The first inactive object is activated and returned; if every one is
    /// busy, a new object is created and added, so the pool grows on demand and nothing here
    /// removes entries.
    /// </summary>
    GameObject OneShotObject()
    {
        GameObject tmp;

        for (int i = 0; i < audioPool.Count; i++)
        {
            if (!audioPool[i].activeInHierarchy)
            {
                audioPool[i].SetActive(true);
                return audioPool[i];
            }
        }
        tmp = new GameObject("Clip", typeof(AudioSource));
        tmp.transform.SetParent(transform);
        audioPool.Add(tmp);
        return tmp;
    }

    public void PlayClip(int index, Vector3 position)
    {
        AudioSource source = OneShotObject().GetComponent<AudioSource>();
        source.transform.position = position;
        source.clip = sounds[index].clip;
        source.Play();
        // The wait matches the clip length, so the object returns to the pool only when playback
        // has run its course.
        StartCoroutine(BackToPool(source.gameObject, sounds[index].clip.length));
    }

    IEnumerator BackToPool(GameObject pooledObject, float length)
    {
        yield return new WaitForSeconds(length);
        pooledObject.SetActive(false);


    }

    
}
