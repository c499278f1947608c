/*
 * Measures seconds elapsed since construction or the last Start call, using Unity's Time.time.
 */
using UnityEngine;

namespace Synerex
{
public class PFTimer
{
	private float t0;

	public PFTimer ()
	{
		t0 = Time.time;
	}

	public void Start ()
	{
		t0 = Time.time;
	}

	public float ElapsedSec()
	{
		return Time.time - t0;
	}
}
}
