/*
 * Body states for a character, with explicit values: idle, running, jumping.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.Examples;

namespace Spine.Unity.Examples {
	public enum SpineBeginnerBodyState { Idle = 0, Running = 1, Jumping = 2 };
}
