/*
 * Groups public sprite arrays for idle and run animations, one per direction suffix. The
 * constructor receives an entity name but assigns nothing.
 */
using UnityEngine;

namespace Assets
{
    public class SpriteSheet
    {
        public Sprite[] Idle_L;
        public Sprite[] Idle_R;
        public Sprite[] Idle_U;
        public Sprite[] Idle_D;

        public Sprite[] Run_L;
        public Sprite[] Run_R;
        public Sprite[] Run_U;
        public Sprite[] Run_D;

        
        public SpriteSheet(string entityName)
        {
            
        }

    }
}
