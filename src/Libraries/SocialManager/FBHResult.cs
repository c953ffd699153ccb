using UnityEngine;

public class FBHResult
{
	public string Text;
	public Texture2D Texture;
	public string Error;
	public object m_SomeObject;

	public FBHResult(string text, Texture2D texture, string error, object someObject)
	{
		Text = text;
		Texture = texture;
		Error = error;
		m_SomeObject = someObject;
	}
}
