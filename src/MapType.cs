/// <summary>
/// Four input map kinds: two keyboard layouts, mouse and pause, numbered zero to three.
/// </summary>
public enum MapType
{
    MapTypeBasicKeyboardZaldezo = 0,
    MapTypeMovementKeyboardZaldezo = 1,
    MapTypeMouse = 2,
    MapTypePause = 3
}
