/*
 * Spawns blunt melee impact effects in an endless loop, each after a random pause of up to 0.3
 * seconds, at a random arena position raised one unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleTester : MonoBehaviour
{
	IEnumerator Start()
	{
		while (true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.3f));

			GameObject go = Singleton<EffectsManager>.Instance.CreateEffect(E_EFFECTTYPE.MELEE_IMP_BLUNT, Vector3.up + Arena.Current().NormalizedPositionToWorldPosition(new Vector2(UnityEngine.Random.value, UnityEngine.Random.value)), Quaternion.identity, null);
		}
	}
}
