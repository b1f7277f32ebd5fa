using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows short on-screen messages one after another. A message added while another is shown waits
/// in a queue; each stays up for messageTime seconds.
/// </summary>
public class MessagesManager : MonoBehaviour
{
	public static MessagesManager Instance;

	[SerializeField]
	private Text messageText;

	/// <summary>
	/// Object shown while a message is up; the text's own object when not set.
	/// </summary>
	[SerializeField]
	private GameObject messagePanel;

	[SerializeField]
	private float messageTime = 2f;

	private readonly Queue<string> queue = new Queue<string>();
	private float timeLeft;
	private bool showing;

	private void Awake()
	{
		Instance = this;
		SetShown(false);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void AddMessage(string message)
	{
		queue.Enqueue(message);
		if (!showing)
		{
			ShowNext();
		}
	}

	private void Update()
	{
		if (!showing)
		{
			return;
		}
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0)
		{
			ShowNext();
		}
	}

	private void ShowNext()
	{
		if (queue.Count == 0)
		{
			showing = false;
			SetShown(false);
			return;
		}
		string message = queue.Dequeue();
		if (messageText != null)
		{
			messageText.text = message;
		}
		showing = true;
		timeLeft = messageTime;
		SetShown(true);
	}

	private void SetShown(bool shown)
	{
		GameObject panel = messagePanel != null ? messagePanel : (messageText != null ? messageText.gameObject : null);
		if (panel != null && panel != gameObject)
		{
			panel.SetActive(shown);
		}
	}
}
