/// <summary>
/// Receives the noise picked in the NoiseLoader.
/// </summary>
public interface INoiseGetter
{
    void GetNoise(NoiseData noiseData);
}
