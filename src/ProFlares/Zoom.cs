/*
 * Each frame moves the object along local z by the scroll-wheel input, or by ±0.1 while an arrow
 * key is held, keeping z between -2 and 3.
 */
using UnityEngine;
 
namespace ProFlares
{
    public class Zoom : MonoBehaviour
    {
        Transform thisTrans;
 
        public float current;
        public float prev;
        public float pos;
        public float dif;
        public float offset;
 
        void Start()
        {
            thisTrans = transform;
        }
 
        void Update()
        {
            prev = current;
            current = Input.GetAxis("Mouse ScrollWheel");
            if (Input.GetKey(KeyCode.UpArrow))
            {
                current = 0.1f;
            }
 
            // Checked after Up, so holding both arrows moves the object back.
            if (Input.GetKey(KeyCode.DownArrow))
            {
                current = -0.1f;
            }
            // For example, input falling from 0.1 to 0 gives dif = -0.03; pos keeps the running
            // total within -1 to 1.
            dif = (prev - current) * -0.3f;
            pos = Mathf.Clamp(pos + dif, -1, 1);
            Vector3 position = thisTrans.localPosition;
            // current is added every frame, so holding Up moves 0.1 per frame until z reaches 3.
            position.z = Mathf.Clamp(thisTrans.localPosition.z + current, -2, 3);
 
            thisTrans.localPosition = position;
        }
    }
}
