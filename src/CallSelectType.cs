/// <summary>
/// Four call choices; the suffix does not set the value, so Police_1 is 0 and Disconnect_0 is 3.
/// </summary>
public enum CallSelectType
{
    Police_1
    , Guide_2
    , Rescue_3
    , Disconnect_0
}
