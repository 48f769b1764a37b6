/*
 * Loops for as long as the coroutine runs: it snaps the object to startPos, waits a random delay,
 * tweens it to endPos over a random duration, then waits out that duration before repeating.
 */
using UnityEngine;
using System.Collections;

public class CloudRandomTween : MonoBehaviour {
	public Vector3 startPos;
	public Vector3 endPos;
	
	public Vector2 durationFromTo;
	public Vector2 delayFromTo;
	
    void OnEnable()
    {
        StartCoroutine(DelayAndAnimate());
    }    
    
    IEnumerator DelayAndAnimate()
    {
		while(true)
		{
	        transform.localPosition = startPos;
			float delayFor = Random.Range(delayFromTo.x,delayFromTo.y);
			yield return new WaitForSeconds(delayFor);
			delayFor = Random.Range(durationFromTo.x,durationFromTo.y);
			TweenPosition.Begin(gameObject,delayFor,endPos);
			yield return new WaitForSeconds(delayFor);
		}
	}
}
