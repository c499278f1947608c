/*
 * Plays a random clip for a unit event. Awake turns the inspector's audio groups into a map from
 * type to clips, and playRandomClipOfType hands that array to the shared AudioManager.
 */
using UnityEngine;
using System.Collections.Generic;


public class UnitAudioScript : MonoBehaviour {

    public enum AudioType
    {
        Shoot,
        Death,
    }

    [System.Serializable]
    public struct AudioGroup
    {
        public AudioType type;
        public AudioClip[] clips;
    }

    private Dictionary<AudioType, AudioClip[]> clipMap = new Dictionary<AudioType, AudioClip[]>();
    public AudioGroup[] audioGroups;

    void Awake()
    {
        foreach (var ag in audioGroups)
        {
            // A later group with the same type replaces an earlier one.
            clipMap[ag.type] = ag.clips;
        }
    }

    public void playRandomClipOfType(AudioType type)
    {
        // A type with no configured group throws KeyNotFoundException from the dictionary indexer.
        AudioManager.Instance.playRandomClip(clipMap[type], false, null);
    }

    public void playRandomClip(AudioClip[] clips, bool flashMesage, string appendMessage)
    {
        if (clips == null || clips.Length <= 0)
            return;

        // The integer Range excludes its maximum, so with 3 clips it draws from 0 to 29999 and the
        // remainder gives index 0, 1 or 2.
        int randClip = UnityEngine.Random.Range(0, clips.Length * 10000) % clips.Length;
        playClip(clips[randClip], flashMesage, appendMessage);
    }

    public void playClip(AudioClip clip, bool flashMesage, string appendMessage)
    {
        if (clip == null)
            return;

        if (clip.isReadyToPlay)
        {
            audio.clip = clip;
            audio.PlayOneShot(clip);

        }

    }
        
}
