/*
 * Picks a random looping background track and plays short sound effects, each gated by its own
 * static mute flag on SceneController, so muting music also stops a track already playing.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    [SerializeField]
    private AudioSource bgSource;
    [SerializeField]
    private AudioSource oneHitSource;
    [SerializeField]
    private AudioClip[] bgClip, oneHit;
    public void PlayMusicBackground()
    {
        if (SceneController.isMuteMusic) {
            StopBgMusic();
            return;
        }
        int rand = Random.Range(0, bgClip.Length);
        bgSource.clip = bgClip[rand];
        bgSource.Play();
        bgSource.loop = true;
    }

    public void PlayOneHit(int index, bool isGameOver)
    {
        if(SceneController.isMuteSound) {
            return;
        }
        oneHitSource.clip = oneHit[index];

        // On game over a new one-shot starts only if the source is silent, so repeated game-over
        // calls do not pile sounds on top of each other.
        if (isGameOver) {

            if(!oneHitSource.isPlaying) {

                oneHitSource.Stop();
                oneHitSource.PlayOneShot(oneHit[index]);
            }

            return;
        }
        oneHitSource.PlayOneShot(oneHit[index]);
    }

    public void StopBgMusic()
    {
        bgSource.Stop();
    }
}
