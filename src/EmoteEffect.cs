/*
 * Plays an emote by starting the attached particle system, if there is one, and its sound. SetUp
 * swaps in the female clip when the character is not male and one is provided.
 */
using UnityEngine;

public partial class EmoteEffect : MonoBehaviour {
    public GameSound sound;
    private UnityEngine.ParticleSystem _particleSystem;
    public GameSound sound_female;
    public bool has_female_sound;
    public float duration;

    public void SetUp(bool male) {
        if(!male && has_female_sound)
            sound = sound_female;
    }

	ParticleSystem particleSystem {
		get {
			// The component is looked up on first use and then cached.
			if(_particleSystem == null) {
				_particleSystem = GetComponent<ParticleSystem>();
			}

			return _particleSystem;
		}
	}

	public void Play() {
		if(particleSystem != null)
			particleSystem.Play();

        Util.LogFormat("PLAY SOUND {0}", sound);

        // The sound is positional at full volume while the local player is alive and more than one
        // player remains; otherwise it is a flat 2D sound at half volume.
        if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.IsAlive() && MatchManager.Instance().RemainingPlayers() > 1) //last man standing
            SoundManager.PlaySoundAt(sound, this.transform.position,1.0f);
        else
            SoundManager.PlaySound2D(sound, 0.5f);

    }
}
