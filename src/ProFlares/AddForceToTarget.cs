/*
 * Each physics step pushes the attached Rigidbody toward target, harder the farther away it is.
 */
using UnityEngine;
 
namespace ProFlares
{
    public class AddForceToTarget : MonoBehaviour
    {
        public Transform target;
        public float force;
        public ForceMode mode;

        void FixedUpdate()
        {
            // dir is not normalized, so the force grows with distance squared. At 10 units, 10 *
            // force * 0.1 = force.
            float dist = Vector3.Distance(transform.position, target.position) * 0.01f;

            Vector3 dir = target.position - transform.position;
            GetComponent<Rigidbody>().AddForce(dir * (force * dist), mode);
        }
    }
}
