using UnityEngine;

public class WallUp : MonoBehaviour
{
    Animation anim;
    // Start is called before the first frame update
    void Start()
    {
        // The first child must carry the Animation that Wave plays.
        anim = transform.GetChild(0).GetComponent<Animation>();

    }

    public void Wave()
    {
        anim.Play();

    }
}
