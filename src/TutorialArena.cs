/*
 * Arena subclass adding no members, so it behaves as a plain Arena.
 */
using UnityEngine;

public class TutorialArena : Arena
{
}
