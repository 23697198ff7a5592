/*
 * A coroutine that waits real seconds, checking each frame, so it also runs while timeScale is 0.
 */
using System.Collections;
using UnityEngine;

public static class TimeUtilsScript {
	//timeScale に関係なく指定秒数待つ
	public static IEnumerator WaitForSecondsIgnoreTimeScale(float seconds)
	{
		float end_time = Time.realtimeSinceStartup + seconds;
		while(Time.realtimeSinceStartup < end_time)
		{
			yield return null;
		}
	}
}
