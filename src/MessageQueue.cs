using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class can be used to display short floating messages in the menu scene.
/// </summary>
public partial class MessageQueue : MonoBehaviour
{
  private Queue<Message> queue = new Queue<Message>();
  public Animator animator;
  public UnityEngine.UI.Text text;
  private bool showing;

  /// <summary>
  /// Shows one message at a time. The next one starts only after the animator is back in its
  /// "MessageIdle" state.
  /// </summary>
  private void Update()
  {
    if (queue.Count > 0 && !showing)
    {
      if (animator.GetCurrentAnimatorStateInfo(0).IsName("MessageIdle"))
      {
        showing = true;
        StartCoroutine(ShowMessage(queue.Dequeue()));
      }
    }
  }

  private IEnumerator ShowMessage(Message message)
  {
    text.text = message.text;

    animator.SetTrigger("On");
    // The message stays for its duration plus the time the on and off animations take, so the
    // duration is only approximate.
    yield return new WaitForSeconds(message.duration);
    animator.SetTrigger("Off");
    showing = false;
  }

  // Disabling stops the coroutine before it clears the flag.
  private void OnDisable()
  {
    showing = false;
  }

  /// <summary>
  /// Call this to display a message.
  /// </summary>
  /// <param name="messageText">Text to be displayed.</param>
  /// <param name="messageDuration">Amount of seconds to display message for (roughly).</param>
  public void Enqueue(string messageText, float messageDuration)
  {
    // Empty text and durations of zero or less are dropped and never queued.
    if (string.IsNullOrEmpty(messageText) || messageDuration <= 0)
      return;

    queue.Enqueue(new Message(messageText, messageDuration));
  }

  public partial struct Message
  {
    public string text;
    public float duration;

    public Message(string text, float duration)
    {
      this.text = text;
      this.duration = duration;
    }
  }
}
