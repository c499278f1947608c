/*
 * Plays clips through one audio source, either at once or through a first-in, first-out queue that
 * Update drains whenever the source is idle. Each played clip can flash an on-screen message built
 * from its name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

  public GameController gameController;
	private List<AudioClip> queue = new List<AudioClip>();
	public static AudioManager Instance {get; private set; }
	private void Awake () { Instance = this; }

  void Update () {
    if (!audio.isPlaying && queue.Count > 0 ){
      playClipQueue (queue[0], false);
    }
  }
  
	public void playClipQueue (AudioClip clip) {
    playClipQueue(clip, true);
	}

  public void playRandomClipQueue (AudioClip[] clips) {
    if (clips == null || clips.Length <= 0) return;
    int     cNumber = UnityEngine.Random.Range (0,clips.Length*10000) % clips.Length;
    playClipQueue(clips[cNumber], true);
  }
  
  public void playClip (AudioClip clip, bool flashMesage, string appendMessage ) {
	if (clip == null) return;
		audio.clip = clip;
		audio.PlayOneShot(clip);
    if(flashMesage){ FlashMessage(clip, appendMessage); }
	}

  public void playRandomClip (AudioClip[] clips, bool flashMesage, string appendMessage ) {
    if (clips == null || clips.Length <= 0) return;
    int     cNumber = UnityEngine.Random.Range (0,clips.Length*10000) % clips.Length;
    playClip (clips[cNumber], flashMesage, appendMessage);
  }
  
  /// Check if current Audio file is done playing & completed
	public bool hasAudioFilePlayingCompleted () {
    return !audio.isPlaying;
	}

  
  /// <summary>
  /// If the source is idle and the queue empty, the clip plays now; if idle with a backlog, it is
  /// appended and the head plays, keeping order; if busy, it is only appended. Update passes false
  /// to play the head.
  /// </summary>
  private void playClipQueue (AudioClip clip, bool addToQueue) {        
    if (clip == null) return;
    
    if (!audio.isPlaying) {      
      if (queue.Count == 0) { playClip(clip, true, string.Empty); } 
      else{
        if (addToQueue){ queue.Add(clip); }        
        playClip(queue[0], true, string.Empty);
        queue.RemoveAt(0);
      }
    }
    else if(addToQueue){
		  queue.Add(clip);
		}
  }
  
  private void FlashMessage (AudioClip clip, string appendMessage) {    
    if (gameController.getActiveTeam() != null){     
      string  userName = gameController.getActiveTeam().userName;
      // Underscores become spaces and "player" becomes the active team's user name, so
      // "player_wins" reads as that name plus " wins". The message stays for the clip length plus
      // one second.
      gameController.SetMessage(clip.name.Replace("_", " ").Replace("player", userName) + appendMessage, clip.length + 1.0f );
    }
  }

}
