using UnityEngine;

// Plays a sound from the Resources folder "Sounds" when the player has sounds on
public class Audio : Singleton<Audio>
{
    protected Audio() {}

    private AudioSource source;

    public void PlaySound(Sound sound)
    {
        if (!Singleton<Settings>.Instance.data.isSoundOn)
            return;

        if (source == null)
            source = gameObject.AddComponent<AudioSource>();

        source.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + sound));
    }
}
