/*
 * Plays the particle system by manual simulation at half real-time speed, ignoring Time.timeScale.
 */
using System.Collections;
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour
{
    float frame = 0;

    private void OnEnable()
    {
        GetComponent<ParticleSystem>().Play(true);
        StartCoroutine(ShowParticle());
    }

    IEnumerator ShowParticle()
    {
        frame = 0f;
        while (true)
        {
            GetComponent<ParticleSystem>().Simulate(frame, true, true);
            frame += Time.unscaledDeltaTime / 2f;

            // Once frame reaches the system's duration the wait never ends, so the effect holds
            // its last simulated frame.
            yield return new WaitWhile(() => frame >= GetComponent<ParticleSystem>().main.duration);
        }
    }
}
