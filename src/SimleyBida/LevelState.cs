/*
 * Level progress in three steps, with explicit values 0, 1 and 2.
 */
using UnityEngine;

namespace SimleyBida
{
    public enum LevelState
    {
        locked = 0, 
        opened = 1,
        stared = 2

    }
}
