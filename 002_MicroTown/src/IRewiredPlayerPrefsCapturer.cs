/// <summary>
/// Exposes a captured RewiredPlayerPrefsCapture through a read-only PlayerPrefs property.
/// </summary>
public interface IRewiredPlayerPrefsCapturer
{
    RewiredPlayerPrefsCapture PlayerPrefs { get; }
}
