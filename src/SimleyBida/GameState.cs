/*
 * Game flow phases: choosing a map or level, playing, paused, game over.
 */
using UnityEngine;

namespace SimleyBida
{
    public enum GameState
    {
        ChooseMap,
        ChooseLevel,
        Playing,
        Pause,
        GameOver
    }
}
