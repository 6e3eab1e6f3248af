/*
 * Relays animation events to other objects. Each public method calls SendMessage on its configured
 * target with its configured method name, but only when both are set. This lets animation clips
 * trigger methods on objects outside their own hierarchy.
 */
using UnityEngine;

public class UIMessageHelper : MonoBehaviour
{
    public string onAnimationCompleteMessage;
    public GameObject onAnimationCompleteGameobject;

    public string onAnimationStartedMessage;
    public GameObject onAnimationStartedGameobject;

    public string[] anotherMessages;
    public GameObject anotherMessageTarget;

    public void OnAnimationComplete()
    {
        if (onAnimationCompleteGameobject != null 
            && !string.IsNullOrEmpty(onAnimationCompleteMessage))
        {
            onAnimationCompleteGameobject.SendMessage(onAnimationCompleteMessage);
        }
    }

    public void OnAnimationStarted()
    {
        if (onAnimationStartedGameobject != null
            && !string.IsNullOrEmpty(onAnimationStartedMessage))
        {
            onAnimationStartedGameobject.SendMessage(onAnimationStartedMessage);
        }
    }

    /// <summary>
    /// An index at or past the end of anotherMessages, or an empty entry, is ignored rather than
    /// sent.
    /// </summary>
    public void AnotherMessage(int messageIndex)
    {
        if (anotherMessageTarget != null
            && anotherMessages.Length > messageIndex
            && !string.IsNullOrEmpty(anotherMessages[messageIndex]))
        {
            anotherMessageTarget.SendMessage(anotherMessages[messageIndex]);
        }
    }
}
