/*
 * Serializable enum with two motion kinds: a walk cycle and grounded motion.
 */
using System;

[Serializable]
public enum MotionType
{
    WalkCycle = 0,
    Grounded = 1,
}
