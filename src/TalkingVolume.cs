/// <summary>
/// Enumerates three loudness levels, valued Quiet 0, Whisper 1, Scream 2.
/// </summary>
public enum TalkingVolume {
    Quiet, Whisper, Scream
}
