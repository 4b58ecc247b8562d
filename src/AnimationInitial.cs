/*
 * On start, sets up the sibling Animation component: it may override the wrap mode, scales the
 * default clip's speed, and puts each listed clip on its layer with an optional mixing transform,
 * disabled at zero weight.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class AnimationInitial : MonoBehaviour
{
	public float initialSpeed;
	public float initialSpeedRandom;
	public WrapMode wrapMode;
	public InitialMixingTransform[] mixingTransforms;

	public AnimationInitial()
	{
		initialSpeed = 1.0f;
	}

	public System.Collections.IEnumerator Start()
	{
		// The Default wrap mode (0) leaves the component's own mode unchanged.
		if (wrapMode != 0)
		{
			GetComponent<Animation>().wrapMode = wrapMode;
		}
		if (initialSpeed > 0 || initialSpeedRandom > 0)
		{

			// The factor is initialSpeed plus a random share of initialSpeedRandom, e.g. 1 + 0.5 ×
			// 0.4 = 1.2. With both at zero this step is skipped, so the speed is never multiplied
			// by zero.
			GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed * (initialSpeed + initialSpeedRandom * UnityEngine.Random.value);
		}

		foreach (InitialMixingTransform mixing in mixingTransforms)
		{
			AnimationState state = GetComponent<Animation>()[mixing.clip.name];
			if (mixing.transform) state.AddMixingTransform(mixing.transform);
			state.layer = mixing.layer;
			state.enabled = false;
			state.weight = 0.0f;
		}
		yield return null;

		// The disable is repeated after one frame, so any of these states left enabled in the
		// first frame end up off.
		foreach (InitialMixingTransform mixing in mixingTransforms)
		{
			AnimationState state = GetComponent<Animation>()[mixing.clip.name];
			state.enabled = false;
			state.weight = 0.0f;
		}
	}

	public void Main()
	{
	}
}
