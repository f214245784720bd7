/*
 * Each frame while the left system plays, this object's x is compared with last frame's. Moving
 * right emits only from the right system at 1.8 per second; moving left or not moving emits only
 * from the left one.
 */
using UnityEngine;

public class HandEffect : MonoBehaviour {
    public ParticleSystem left, right;
    ParticleSystem.EmissionModule leftEmi, rightEmi;
    float x;
    void Start() {
        leftEmi = left.emission;
        rightEmi = right.emission;
    }
    void Update() {
        if (left.isPlaying) {
            Vector3 pos = transform.position;
            float dir = pos.x - x;
            if (dir > 0) {
                leftEmi.rateOverTime = 0;
                rightEmi.rateOverTime = 1.8f;
            } else {
                leftEmi.rateOverTime = 1.8f;
                rightEmi.rateOverTime = 0;
            }
            x = transform.position.x;
        }
    }
}
