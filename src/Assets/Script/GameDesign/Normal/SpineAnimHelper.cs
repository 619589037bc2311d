using System;
using UnityEngine;

/// <summary>
/// Plays the effects' Spine animations. Their animation data is missing art: a blank
/// placeholder whose non-looping animation ends on the next frame and then calls endCallback.
/// </summary>
public class SpineAnimHelper : MonoBehaviour
{
    public Action endCallback;

    private bool isEnding;
    private float startTime;

    public void SetAnim(string animName, bool loop = false)
    {
        isEnding = !loop;
        startTime = Time.time;
    }

    private void Update()
    {
        if (isEnding && Time.time > startTime)
        {
            isEnding = false;
            var callback = endCallback;
            endCallback = null;
            if (callback != null)
            {
                callback();
            }
        }
    }
}
