/*
 * Declares interchangeable routines that resample a float[,] table at a given grid size, using a
 * caller-supplied Random.
 */
using System;

namespace PelbeRex.Stats.Interpolation
{
    public interface IInterpolationStrategy
    {
        float[,] interpolate(float[,] data, float gridSize, Random rand);
        float[,] interpolate(float[,] data, float gridSize, float startX, float endX, Random rand);
    }
}
