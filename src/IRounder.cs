/// <summary>
/// Anything that exposes a RoundRecorder; ICharacter inherits it.
/// </summary>
public interface IRounder
{
    RoundRecorder Recorder { get; }
}
