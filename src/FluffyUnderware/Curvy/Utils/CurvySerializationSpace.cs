/*
 * Coordinate space choice of World, Self or WorldSpline, numbered 0 to 2.
 */
using FluffyUnderware.Curvy.Generator.Modules;
using UnityEngine;

namespace FluffyUnderware.Curvy.Utils
{
	public enum CurvySerializationSpace
	{
		World = 0,
		Self = 1,
		WorldSpline = 2
	}
}
