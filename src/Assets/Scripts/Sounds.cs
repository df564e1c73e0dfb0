/*
 * Gathers the game's audio sources and plays them on request. The three music tracks are
 * exclusive: each Play*Music method does nothing if its track is already playing, and otherwise
 * stops all three and starts it, so repeated calls do not restart the music. Effect methods call
 * Play directly, which restarts a source that is still sounding.
 */
using UnityEngine;

public class Sounds : MonoBehaviour {

    public AudioSource Attack;
    public AudioSource Door;
    public AudioSource Hit;
    public AudioSource Miss;
    public AudioSource Pickup;
    public AudioSource Kill;
    public AudioSource Die;
    public AudioSource Battle;

    public AudioSource MenuMusic;
    public AudioSource MainMusic;
    public AudioSource BossMusic;

    public void StopAll() { 
        MenuMusic.Stop();
        MainMusic.Stop();
        BossMusic.Stop();
    }

    public void PlayMenuMusic() {
        if (!MenuMusic.isPlaying) {
            StopAll();
            MenuMusic.Play();
        }
    }

    public void PlayMainMusic() {
        if (!MainMusic.isPlaying) {
            StopAll();
            MainMusic.Play();
        }
    }

    public void PlayBossMusic() {
        if (!BossMusic.isPlaying) {
            StopAll();
            BossMusic.Play();
        }
    }

    public void PlayAttack() {
        Attack.Play();
    }

    public void PlayDoor() {
        Door.Play();
    }

    public void PlayHit() {
        Hit.Play();
    }

    public void PlayMiss() {
        Miss.Play();
    }

    public void PlayPickup() {
        Pickup.Play();
    }

    public void PlayKill() {
        Kill.Play();
    }

    public void PlayDie() {
        Die.Play();
    }

    public void PlayBattle() {
        Battle.Play();
    }

}
