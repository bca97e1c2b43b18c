/*
 * Forwards the private AnimationEnd call to onAnimationEnd, doing nothing when no delegate is
 * assigned.
 */
using UnityEngine;

public class TokensInDelegate : MonoBehaviour
{
    public OnAnimationEnd onAnimationEnd;

    public delegate void OnAnimationEnd();

    private void AnimationEnd()
    {
        if (onAnimationEnd != null)
        {
            onAnimationEnd();
        }
    }
}
