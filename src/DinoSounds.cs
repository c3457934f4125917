/*
 * Plays one of four sounds (attack, step, start, death) through SoundManager at this object's
 * position, each with its own inspector-set volume.
 */
using UnityEngine;
using UnityEngine.Audio;

public partial class DinoSounds : MonoBehaviour {
	public GameSound attackSound;
	public float attackVolume;
	public GameSound stepSound;
	public float stepVolume;
	public GameSound startSound;
	public float startVolume;
	public GameSound deathSound;
	public float deathVolume;

	public void PlayAttackSound() {
		// The position is read at call time, so the sound plays wherever the object is when
		// triggered.
		SoundManager.PlaySoundAt(attackSound, transform.position, attackVolume);
	}

	public void PlayStepSound() {
		SoundManager.PlaySoundAt(stepSound, transform.position, stepVolume);
	}

	public void PlayStartSound() {
		SoundManager.PlaySoundAt(startSound, transform.position, startVolume);
	}

	public void PlayDeathSound() {
		SoundManager.PlaySoundAt(deathSound, transform.position, deathVolume);
	}
}
