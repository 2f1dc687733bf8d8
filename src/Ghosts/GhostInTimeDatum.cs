/*
 * Holds one recorded sample of the player's view: its position, its rotation and the sprite shown
 * at that moment.
 */
using UnityEngine;

namespace Ghosts
{
    public struct GhostInTimeDatum
    {
        public Vector3 position;
        public Quaternion rotation;
        public Sprite sprite;

        public GhostInTimeDatum(Vector3 transform_position, Quaternion transform_rotation, Sprite player_view_sprite)
        {
            position = transform_position;
            rotation = transform_rotation;
            sprite = player_view_sprite;
        }
    }
}
