/*
 * Balloon piece: PlaySpawn knocks it away with a random impulse, PlayDestroy flags the animator,
 * and AfterPlayDestroyAnimation destroys the GameObject.
 */
using UnityEngine;

public class BalloonLoot : MonoBehaviour
{
    [SerializeField]
    private Rigidbody rigid;
    [SerializeField]
    private Animator anim;

    public void PlaySpawn()
    {
        // The impulse is built on local axes and rotated by the object's rotation, so it follows
        // the object's facing.
        Vector3 kickbackForce = new Vector3(Random.Range(-500, 500), 0, Random.Range(-500, -1000));
        rigid.AddForce(transform.rotation * kickbackForce, ForceMode.Impulse);
    }

    public void PlayDestroy()
    {
        anim.SetBool("SetDestroy", true);
    }

    public void AfterPlayDestroyAnimation()
    {
        Destroy(gameObject);
    }
}
