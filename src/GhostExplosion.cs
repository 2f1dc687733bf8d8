/*
 * Blasts this object away when a ghost enters its trigger. The ghost's kickSpeed becomes an
 * impulse explosion at a point between the two objects, and a sound and an effect prefab are
 * placed at the same point.
 */
using Ghosts;
using Tiger.Audio;
using UnityEngine;

public class GhostExplosion : MonoBehaviour
{
    public AudioEvent soundEffect;
    public AudioSource audioPrefab;
    public GameObject effectPrefab;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.CompareTag("Ghost"))
            return;

        float kickSpeed = other.GetComponent<GhostBody>().kickSpeed;
        Vector3 directionOfKick = transform.position - other.transform.position;
        // This is the midpoint: the ghost's position plus half the vector from the ghost to this
        // object.
        Vector3 position = other.transform.position + directionOfKick / 2f;

        GetComponent<Rigidbody>().AddExplosionForce(kickSpeed, position, 10f, 1.5f, ForceMode.Impulse);
        soundEffect.PlayAtPoint(position, audioPrefab, 0f);
        Instantiate(effectPrefab, position, Quaternion.identity);
    }
}
