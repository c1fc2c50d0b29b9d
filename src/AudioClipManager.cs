using UnityEngine;

public class AudioClipManager : MonoBehaviour
{
    public static AudioClipManager Instance;
    public AudioClip[] clips;

    void Awake()
    {
        Instance=this;
    }

    public void Play(int index)
    {
        AudioSource source=GetComponent<AudioSource>();
        source.clip=clips[index];
        source.Play();
    }
}
