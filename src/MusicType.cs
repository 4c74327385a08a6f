// Clip index in the MUSIC bank (the pets variant swaps clip 0 for its own tune).
public enum MusicType
{
    MAIN
}
