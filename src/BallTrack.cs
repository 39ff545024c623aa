/*
 * A preview marker that destroys itself 20 seconds after it starts.
 */
using UnityEngine;

public class BallTrack : MonoBehaviour
{
    private void Start()
    {
        Destroy(gameObject, 20);
    }
}
