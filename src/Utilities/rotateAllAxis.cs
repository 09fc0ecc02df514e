using UnityEngine;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// Spins its object about all three axes, each at a random speed (degrees a second) picked
    /// once between that axis's Min and Max.
    /// </summary>
    public class rotateAllAxis : MonoBehaviour
    {
        public float XspeedMin = 1;
        public float XspeedMax = 5;
        public float YspeedMin = 1;
        public float YspeedMax = 5;
        public float ZspeedMin = 1;
        public float ZspeedMax = 5;

        Vector3 speed;

        void Start()
        {
            speed = new Vector3(Random.Range(XspeedMin, XspeedMax), Random.Range(YspeedMin, YspeedMax), Random.Range(ZspeedMin, ZspeedMax));
        }

        void Update()
        {
            transform.Rotate(speed.x * Time.deltaTime, speed.y * Time.deltaTime, speed.z * Time.deltaTime);
        }
    }
}
