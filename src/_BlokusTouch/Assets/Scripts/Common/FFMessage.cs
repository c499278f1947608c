/*
 * Carries one queued message: payload, peer id, receiving method's selector, type and sequence id;
 * init clears only payload, selector and peer.
 */
using Synerex;

public class FFMessage
{
	public FFMessage()
	{
		init();
	}

	public FFMessage init()
	{
		messageData = null;
		selector = null;
		peerID = null;
		
		return this;
	}

	public int messageID { get; set; }

	public PFPortableData messageData { get; set; }

	public string peerID { get; set; }

	public string selector { get; set; }

	public FFMessageType messageType { get; set; }

}

/* END OF FILE */
