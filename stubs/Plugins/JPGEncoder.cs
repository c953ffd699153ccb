// Stand-in of JPGEncoder, the outside script that encodes a Texture2D as a JPEG on a thread. The engine
// stand-in's textures keep the image bytes they were loaded from and draw nothing: those bytes are the result.
using UnityEngine;

public class JPGEncoder
{
	byte[] bytes;
	public bool isDone;

	public JPGEncoder(Texture2D texture, float quality)
	{
		bytes = texture.EncodeToPNG();
		isDone = true;
	}

	public byte[] GetBytes() { return bytes; }
}
