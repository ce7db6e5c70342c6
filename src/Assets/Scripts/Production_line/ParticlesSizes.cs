public enum ParticlesSizes
{
    XLarge
}
