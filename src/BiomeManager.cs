/*
 * Keeps one inspector-assigned Biome reference for each named biome.
 */
using UnityEngine;

public class BiomeManager : MonoSingleton<BiomeManager>
{
    public Biome Ocean;
    public Biome Desert;
    public Biome Grassland;
    public Biome Plains;
    public Biome Jungle;
}
