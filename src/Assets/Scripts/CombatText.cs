/*
 * Floating combat text. The Text and Color setters write straight into a serialized
 * TextMeshProUGUI, and each physics step adds a constant gravity to the velocity, which then moves
 * the object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts
{
    public class CombatText : MonoBehaviour
    {
        public string Text
        {
            set
            {
                textMeshPro.SetText(value);
            }
        }
        public Color Color
        {
            set
            {
                textMeshPro.color = value;
            }
        }

        float gravity = 0.05f;
        Vector3 velocity = Vector3.zero;

        [SerializeField]
        private TextMeshProUGUI textMeshPro;


        void Awake()
        {

        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void FixedUpdate()
        {
            // Gravity is positive and is added to y, so the text rises faster each step: after 10
            // fixed steps the y velocity is 0.5 units per second.
            velocity = new Vector3(velocity.x, velocity.y + (gravity), velocity.z);
            transform.position += velocity * Time.deltaTime;
        }
    }
}
