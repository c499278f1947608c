/*
 * Shows or hides every renderer in the assigned array together by setting each one's enabled flag.
 */
using UnityEngine;

public class EnableRenderersScript : MonoBehaviour, ISetVisibility
{
	public Renderer[] renderers; 
	
	public void SetVisibility( bool visibility )
	{
		// An unassigned array makes this call do nothing.
		if( renderers != null )
		{
			foreach( Renderer renderer in renderers )
			{
				renderer.enabled = visibility;
			}
		}
	}
}
