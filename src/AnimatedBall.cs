/*
 * Turns the object 2 degrees about the world Y axis each frame while demo.ballsRotation is set.
 */
using UnityEngine;

public class AnimatedBall : MonoBehaviour
{

    private Quaternion _startRotation;

    private void Start()
    {
        _startRotation = gameObject.transform.rotation;
    }

    private void Update()
    {
        if (demo.ballsRotation)
        {
            var q = gameObject.transform.rotation.eulerAngles;
            // The step is per frame, so at 60 frames per second this is 120 degrees a second.
            q.y += 2;
            _startRotation.eulerAngles = q;
            gameObject.transform.rotation = _startRotation;
        }
    }
}
