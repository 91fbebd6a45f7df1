/// <summary>
/// Enums that name kinds of noise and a three-level quality setting.
/// </summary>
public enum NoiseType
{
    Perlin,
    Billow,
    RidgedMultifractal,
    Voronoi,
    Mix
}

namespace LibNoise.Unity
{
    public enum QualityMode
    {
        Low,
        Medium,
        High
    }
}
