/*
 * Serializable marker naming a sprite add or remove action.
 */
using UnityEngine;
using System;

namespace SimpleSpritePacker
{
    [Serializable]
    public enum SPActionType
    {
        Sprite_Add,
        Sprite_Remove
    }
}
