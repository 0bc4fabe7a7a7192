using UnityEngine;

/// <summary>
/// An on/off switch: a tap flips it and tells its target (method on target).
/// </summary>
public class IOSSwitch : MonoBehaviour
{
	public GameObject target;
	public string method;

	bool isOn;

	public bool IsOn
	{
		get { return isOn; }
	}

	public void InitWithOnState(bool on)
	{
		isOn = on;
	}

	void OnClick()
	{
		isOn = !isOn;
		if (target != null)
			target.SendMessage(method);
	}
}

/// <summary>
/// Takes a picture of what its camera shows, for sharing.
/// </summary>
public class RenderTextureCamera : MonoBehaviour
{
	public int width = 720;
	public int height = 1280;

	public Texture2D BuildTexture2D()
	{
		return new Texture2D(width, height);
	}
}
