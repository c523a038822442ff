/*
 * Serializable asset holding idle and run sprite arrays per direction; category lists matching
 * lowercase keys in field order.
 */
using UnityEngine;

[System.Serializable]
public class EntitySprite : ScriptableObject {

    public string ID;

    public Sprite[] Idle_L, Idle_R, Idle_U, Idle_D, Run_L, Run_R, Run_U, Run_D;
    public string[] category = new [] {"idle_l", "idle_r", "idle_u", "idle_d", "run_l", "run_r", "run_u", "run_d"};

    public EntitySprite(string entityName) {
    }
}
