using UnityEngine;

/// <summary>
/// CycleTexture is used to change the main texture on a UITexture, created for an ad in game
/// To use, attached it to the UITexture, then drag in a bunch of texture you want to show in the ads array
/// </summary>
public class CycleTextures : MonoBehaviour {
	public UITexture uit;
	public Texture2D[] ads;
	private int counter = 0;
	public int delay = 3;
	
	public void Start()
	{
		// Invoked by method name, so renaming UpdateTextures breaks this silently. The first swap
		// happens after delay seconds.
		InvokeRepeating("UpdateTextures", delay, delay);
	}
	
	private void UpdateTextures()
	{
		// Pre-increment then wrap, so ads must hold at least one texture. With 3 ads the sequence
		// is 1, 2, 0, 1.
		counter = ++counter % ads.Length;
		uit.mainTexture = ads[counter];
	}
}
