// Stand-in for Tasharen's turret script (namespace Tasharen, from its tank/vehicle samples): it turns its head
// toward the aim point the game sets each frame; nothing is drawn, so firing shows nothing.
using UnityEngine;

namespace Tasharen
{
    public class Turret : MonoBehaviour
    {
        public Transform head;                 // the part that turns; this object when not set
        public float turnSpeed = 180f;         // degrees per second
        Vector3 target;

        public Vector3 targetPos { set { target = value; } }

        public void Fire() { }

        void Update()
        {
            Transform t = head != null ? head : transform;
            Vector3 dir = target - t.position;
            dir.y = 0f;
            if (dir.sqrMagnitude < 0.0001f) return;
            t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(dir), turnSpeed * Time.deltaTime);
        }
    }
}
