using UnityEngine;

/// <summary>
/// Pushes the pieces (children with a Rigidbody) away from the centre and lets them fall.
/// </summary>
public class explosionRepulsion : MonoBehaviour
{
    public float force = 4f;
    public float upwards = 2f;

    public void DoExplosion()
    {
        foreach (Transform piece in transform)
        {
            Rigidbody body = piece.GetComponent<Rigidbody>();
            if (body == null)
                continue;
            body.useGravity = true;
            Vector3 away = (piece.position - transform.position).normalized * force;
            body.AddForce(away.x, away.y + upwards, away.z, ForceMode.Impulse);
        }
    }
}
