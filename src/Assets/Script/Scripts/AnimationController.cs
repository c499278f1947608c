/*
 * Abstract base for animation scripts; RequireComponent keeps an Animation component beside it.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public abstract class AnimationController : MonoBehaviour
{
}
