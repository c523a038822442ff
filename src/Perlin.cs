/*
 * Fractal noise sampler. It sums several octaves of Unity's PerlinNoise at integer grid
 * coordinates, and each octave's amplitude and frequency change geometrically from the previous
 * one.
 */
using UnityEngine;

public class Perlin
{
    private Vector2 seed;
    private float frequency = 1f;
    private int octaves = 1;
    private float persistence = 1f;
    private float lacunarity = 1f;
    
    public Perlin(float seedX, float seedY, float frequency = 1f, int octaves = 1, float persistence = 1f, float lacunarity = 1f)
    {
        this.seed = new Vector2(seedX, seedY);
        this.frequency = frequency;
        this.octaves = octaves;
        this.persistence = persistence;
        this.lacunarity = lacunarity;
    }

    /// <summary>
    /// Calculate a value between 0 and 1
    /// </summary>
    public float Sample(int x, int y)
    {
        float amp = 1f;
        float range = 0f;
        float sample = 0f;
        float freq = frequency;
        for (int octave = 0; octave < octaves; octave++)
        {
            // Coordinates are divided by 1024, scaled by the octave frequency and offset by the
            // seed. With frequency 100, x = 512 reads noise at seed.x + 50.
            sample += Mathf.PerlinNoise(seed.x + (float)x / 1024f * freq, seed.y + (float)y / 1024f * freq) * amp;
            range += amp;
            amp *= persistence;
            freq *= lacunarity;
        }
        // Dividing by the summed amplitudes keeps the result in PerlinNoise's own range. For
        // example, persistence 1.5 over two octaves weights them 1 and 1.5 and divides by 2.5.
        return sample / range;
    }
}
