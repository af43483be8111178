/*
 * Player action states: idle, pulling or pushing.
 */
using UnityEngine;

namespace SimleyBida
{
    public enum PlayerState
    {
        Idle,
        Pulling,
        Pushing
    }
}
