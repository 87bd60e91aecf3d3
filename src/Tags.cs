/// <summary>
/// Tag names used to find the scene's objects.
/// </summary>
public static class Tags
{
    public const string Player = "Player";
    public const string NavGraph = "NavGraph";
    public const string NavNode = "NavNode";
    public const string LookDirection = "LookDirection";
    public const string ForwardDirection = "ForwardDirection";
    public const string GameController = "GameController";
    public const string Minimap = "Minimap";
    public const string PlayerTorch = "PlayerTorch";
    public const string PlayerNotes = "PlayerNotes";
}
