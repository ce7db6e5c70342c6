public enum Sound
{
    Factory
}
